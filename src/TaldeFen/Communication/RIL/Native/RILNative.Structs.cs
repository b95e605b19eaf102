using System;
using System.Runtime.InteropServices;

namespace TaldeFen.Communication.RIL.Native
{
    /*
     * Generic “notify” callback – non-result notifications (such as incoming calls and inter-application signals)
     * RILNotifyCallback
     * @param[in] dwCode The notification message class:
     *            RIL_NOTIFY_NETWORK – network operator notifications.
     *            RIL_NOTIFY_CALLCONTROL –  incoming call notifications.
     *            RIL_NOTIFY_MESSAGE –  messaging notifications.
     *            RIL_NOTIFY_SUPP_SERVICE – call back notifications for supplementary services.
     *            RIL_NOTIFY_PHONEBOOK –  call back notifications for phone book services.
     * @param[in] pData Pointer to a non-persistent buffer containing the received call or message notification.
     *                  The RIL may use this buffer after this callback returns.
     *                  this buffer should be returned via this call
     * @param[in] cbData The size, in bytes, of the notification result buffer.
     * @param[in] dwParam The third argument to RIL_Init.
     */
    internal delegate void RILNOTIFYCALLBACK(uint dwCode, IntPtr lpData, uint cbData, uint dwParam);

    /*
     * RED - Signal Quality of the RSSI.
     */
    [StructLayout(LayoutKind.Sequential)]
    internal struct RILSIGNALQUALITY
    {
        /// <summary>
        /// Field order and types fix the native layout, so moving or resizing a field shifts every
        /// offset after it. dwParams uses the RIL_PARAM_SQ_* bits.
        /// </summary>
        uint cbSize; // size of this structure.
        uint dwParams; // Flags each member of the structure that is being used.
        int nSignalStrength; // RSSI in dBm.
        int nMinSignalStrength; // Smallest possible RSSI, in dBm -- Basically my sensitivity level.
        int nMaxSignalStrength; // Smallest possible RSSI, in dBm -- Basically my maximum strength level.
        uint dwBitErrorRate; // BER in percentage.
        int nLowSignalStrength; // RSSI in dBm, which defines “low signal” strength.
        int nHighSignalStrength; // RSSI in dBm, which defines “high signal” strength.
    }
    
    /*
     * RIL_CELLTOWERINFO
     *
     * @member cbSize Specifies the size, in bytes, of this structure.
     * @member dwParams The DWORD flags each member of the structure.
     * @member dwMobileCountryCode The three-decimal mobile country code (MCC) for the SIM card's home GSM network.
     * @member dwMobileNetworkCode The low-order byte of the mobile network code should contain a value identifying the Home Public Land Mobile Network (PLMN).
     * @member dwLocationAreaCode The GSM Location Area Code (LAC), which is used in radio resource management signalling to identify different Base Station Systems within a PLMN when updating the VLR with a new location area.
     * @member dwCellID The unique number used to identify each Base Transceiver Station (BTS) sector. This ID can be broadcast on the Broadcast Control Channel (BCCH).
     * @member dwBaseStationID The Base Station Identity could not be located in the GSM AT standard.
     * @member dwBroadcastControlChannel The non-barred cell selection criteria require a received radio Receive Level (Rx) in the serving cell to be above a defined threshold (C1). The value is in dBm.
     * @member dwRxLevel The non-barred cell selection criteria require a received radio Receive Level (Rx) in the serving cell to be above a defined threshold (C1). The value is in dBm.
     * @member dwRxLevelFull The full receive level.
     * @member dwRxLevelSub The sub-received level.
     * @member dwRxQuality The non-barred cell selection criteria require the Rx in the serving cell to be above a defined threshold (C1); the receive quality, Rxqual is one of these criteria. This value is in dBm.
     * @member dwRxQualityFull The full receive quality.
     * @member dwRxQualitySub The sub-received quality.
     */
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct RILCELLTOWERINFO
    {
        /// <summary>
        /// dwParams carries RIL_PARAM_CTI_* bits. Read a field only when its bit is set; for
        /// example, read dwCellID only when 0x8 is present.
        /// </summary>
        uint dwSize;
        uint dwParams;
        internal uint dwMobileCountryCode;
        internal uint dwMobileNetworkCode;
        internal uint dwLocationAreaCode;
        internal uint dwCellID;
        uint dwBaseStationID;
        uint dwBroadcastControlChannel;
        uint dwRxLevel;
        uint dwRxLevelFull;
        uint dwRxLevelSub;
        uint dwRxQuality;
        uint dwRxQualityFull;
        uint dwRxQualitySub;
    }

    /// <summary>
    /// This struct has no StructLayout attribute, but C# structs default to sequential layout. Read
    /// sAddress only when dwParams has RIL_PARAM_A_ADDRESS (0x4).
    /// </summary>
    internal struct RILADDRESS
    {
        internal uint dwSize;
        internal uint dwParams;
        internal uint dwType;
        internal uint dwNumPlan;
#pragma warning disable 169
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_ADDRESS)]
        public string sAddress;
#pragma warning restore 169
    }

    /**
    * This is the call info structure used when a call’s state changes.
    * @member cbSize The size, in bytes, of the RILCALLINFO structure.
    * @member dwParams A DWORD bitfield thats specifies which members of the structure are valid.
    * @member dwID The ID that identifies this call instance.
    * @member dwDirection Call direction – INCOMING or OUTGOING
    * @member dwStatus The current state of this call.
    * @member dwType The type of call.
    * @member dwMultiparty 0x00000000 if NOT part of a multiparty call. 0x00000001 if part of a multiparty call.
    * @member raAddress The phone number, if known, of the other side of the call (see RILADDRESS).
    * @member wszDescription Null-terminated text tag supplied by PBM, associated with the “address”.
    * @member dwDisconnectCode Call Failure Cause – specified if the call has been terminated.
    */
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct RILCALLINFO
    {
        /// <summary>
        /// Both raAddress and wszDescription are stored inline, so the marshaled size includes
        /// their full buffers rather than pointers. Check dwParams against RIL_PARAM_CI_* before
        /// reading any member.
        /// </summary>
        internal uint cbSize;
        internal uint dwParams;
        internal uint dwID;
        internal uint dwDirection;
        internal uint dwStatus;
        internal uint dwType;
        internal uint dwMultiparty;
        /// <summary>
        /// Embedded by value, so the dwSize and dwParams of RILADDRESS sit in the middle of this
        /// layout and describe only the address.
        /// </summary>
        internal RILADDRESS raAddress;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_DESCRIPTION)]
        internal string wszDescription;
        /// <summary>
        /// Its offset depends on both inline string buffers before it.
        /// </summary>
        internal uint dwDisconnectCode;
    }

    /**
    * This is the subaddress structure used to identify directly connected second level ISDN recipients (such as fax, PC, and telephone handset).
    * @member dwSize The size, in bytes, of the RILSUBADDRESS structure.
    * @member dwParams A DWORD bitfield that indicates which members of the structure are valid.
    * @member dwType A DWORD representing the type of subaddress (NSAP, user-specific).
    * @member sSubAddress The null-terminated text field containing the subaddress. The format of the subaddress is specified in ISDN standards.
    */
    internal struct RILSUBADDRESS
    {
        /// <summary>
        /// sSubAddress is an inline buffer of MAXLENGTH_SUBADDR (256) characters, which fixes this
        /// structure's size.
        /// </summary>
        internal uint dwSize;
        internal uint dwParams;
        internal uint dwType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_SUBADDR)]
        public string sSubAddress;
    }

    /// <summary>
    /// dwParams uses the RIL_PARAM_RPI_* bits: address 0x1, subaddress 0x2, description 0x4,
    /// validity 0x8. Both address structures are embedded by value.
    /// </summary>
    internal struct RILREMOTEPARTYINFO
    {
        internal uint dwSize;
        internal uint dwParams;
        internal RILADDRESS raAddress;
        internal RILSUBADDRESS rsaSubAddress;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_DESCRIPTION)]
        public string wszDescription;
        internal uint dwValidity;
    }

    /// <summary>
    /// dwParams uses the RIL_PARAM_CWI_* bits. rrpiCallerInfo is embedded by value, so its nested
    /// addresses and description all lie inline.
    /// </summary>
    internal struct RILCALLWAITINGINFO
    {
        internal uint dwSize;
        internal uint dwParams;
        internal uint dwCallType;
        internal uint dwAddressID;
        internal RILREMOTEPARTYINFO rrpiCallerInfo;
    }

    /* Call API
     * RILResultCallback Prototype
     * @param[in] dwCode Function ID  
     * (always RIL_NOTIFY_FUNCTION_RESULT)
     * @param[in] hrCmdID Function ID 
     * which RIL function the result is for.
     * @param[in] pData Pointer to a non-persistent buffer containing 
     * the result. The RIL may use this buffer after this 
     * callback returns – so this callback should 
     * not persist this buffer
     * @param[in] cbData The size, in bytes, of the result buffer.
     * @param[in] dwParam The third argument to RIL_Init.
     */
    internal delegate void RILRESULTCALLBACK(uint dwCode, uint hrCmdID, IntPtr lpData, uint cbData, uint dwParam);

    /**
    * This is the wrapper structure for Subscriber Information.
    * number, description, speed “bps”, type, and ITC
    * @param cbSize The size, in bytes, of the RILSUBSCRIBERINFO structure.
    * @param dwParams The DWORD flags each member of the structure.
    * @param sAddress The null-terminated subscriber phone number.
    * @param sDescription The null-terminated text tag string supplied by PBM, associated with this subscribers number.
    * @param dwSpeed The DWORD indicates the speed, in bits per second (bps), of the data transfer.
    * @param dwService A DWORD denotes the type of service that is being used.
    * @param dwITC A DWORD describes the Information Transfer Capability (ITC) of the call.
    * @param dwAddressID The ID associated with this subscriber address (for future use – 0 means unknown).
    */
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct RILSUBSCRIBERINFO
    {
        /// <summary>
        /// This struct has no access modifier, so it is internal. dwParams uses the RIL_PARAM_SI_*
        /// bits, whose six flags OR together to 0x3F.
        /// </summary>
        private uint cbSize;
        private uint dwParams;
        internal RILADDRESS raAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_DESCRIPTION)]
        public string wszDescription;
        private uint dwSpeed;
        private uint dwService;
        private uint dwITC;
        private uint dwAddressId;
    };

    /**
    * This is the equipment information structure (ril.h RILEQUIPMENTINFO).
    * @member cbSize The size, in bytes, of the RILEQUIPMENTINFO structure.
    * @member dwParams The DWORD flags each member of the structure (RIL_PARAM_EI_*).
    * @member szManufacturer The null-terminated manufacturer name.
    * @member szModel The null-terminated model name.
    * @member szRevision The null-terminated revision.
    * @member szSerialNumber The null-terminated serial number (the IMEI on GSM radios).
    */
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct RILEQUIPMENTINFO
    {
        /// <summary>
        /// The strings are char arrays in ril.h, so each takes MAXLENGTH_EQUIPINFO (128) bytes
        /// inline.
        /// </summary>
        internal uint cbSize;
        internal uint dwParams;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_EQUIPINFO)]
        internal string szManufacturer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_EQUIPINFO)]
        internal string szModel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_EQUIPINFO)]
        internal string szRevision;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_EQUIPINFO)]
        internal string szSerialNumber;

        public string SerialNumber
        {
            get { return szSerialNumber; }
        }

        /// <summary>
        /// RIL fills cbSize, so a default struct (no answer) reads false.
        /// </summary>
        public bool Initialized
        {
            get { return cbSize != 0; }
        }
    }

    /**
    * This is the equipment state structure (ril.h RILEQUIPMENTSTATE).
    * @member cbSize The size, in bytes, of the RILEQUIPMENTSTATE structure.
    * @member dwParams The DWORD flags each member of the structure (RIL_PARAM_EQUIPMENTSTATE_*).
    * @member dwRadioSupport The radio support state.
    * @member dwEqState The equipment state.
    * @member dwReadyState The ready state flags (RIL_EQUIPMENT_READY_STATE).
    */
    [StructLayout(LayoutKind.Sequential)]
    public struct RILEQUIPMENTSTATE
    {
        internal uint cbSize;
        internal uint dwParams;
        internal uint dwRadioSupport;
        internal uint dwEqState;
        internal uint dwReadyState;

        /// <summary>
        /// RIL fills cbSize, so a default struct (no answer) reads false.
        /// </summary>
        public bool Initialized
        {
            get { return cbSize != 0; }
        }
    }

    /**
    * This is the operator names structure (ril.h RILOPERATORNAMES).
    * @member cbSize The size, in bytes, of the RILOPERATORNAMES structure.
    * @member dwParams The DWORD flags each member of the structure (RIL_PARAM_ON_*).
    * @member szLongName The null-terminated long operator name.
    * @member szShortName The null-terminated short operator name.
    * @member szNumName The null-terminated numeric operator name.
    * @member szCountryCode The null-terminated country code.
    */
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct RILOPERATORNAMES
    {
        internal uint cbSize;
        internal uint dwParams;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_OPERATOR_LONG)]
        internal string szLongName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_OPERATOR_SHORT)]
        internal string szShortName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_OPERATOR_NUMERIC)]
        internal string szNumName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RILNative.MAXLENGTH_OPERATOR_COUNTRY_CODE)]
        internal string szCountryCode;
    }

    /**
    * This enum defines the possible values for the dwCmdType member of the RILCMDDATA structure.
    */
    internal enum RIL_CMD_TYPE
    {
        /// <summary>
        /// Values are implicit, from NONE = 0 to CALLLIST = 8, so members must keep their order.
        /// </summary>
        NONE,
        OPERATOR,
        CELLTOWERINFO,
        SIGNALQUALITY,
        EQUIPMENTINFO,
        SUBSCRIBERINFO,
        USERIDENTITY,
        EQUIPMENTSTATE,
        CALLLIST,
    };

    internal enum RIL_EQUIPMENT_READY_STATE : uint
    {
        /// <summary>
        /// These flags combine, so one value can hold several states at once; for example,
        /// INITIALIZED | SIM = 0x3.
        /// </summary>
        NONE = 0,
        INITIALIZED = 0x00000001,
        SIM = 0x00000002,
        SMS = 0x00000004,
        UNLOCKED = 0x00000008,
    };
    
    /**
    * This enum defines the possible values for the dwCode parameter of the RILRESULTCALLBACK function.
    */
    internal enum RIL_RESULT
    {
        /// <summary>
        /// Values start at 1, so OK is 1 and cannot be compared with S_OK, which is 0.
        /// </summary>
        OK = 1,
        NOCARRIER = 2,
        ERROR = 3,
        NODIALTONE = 4,
        BUSY = 5,
        NOANSWER = 6,
        CALLABORTED = 7
    };

    /// <summary>
    /// A pending request: the command id RIL returned, what was asked, and the result once the
    /// result callback has answered. Type goes back to NONE when the answer arrives.
    /// </summary>
    internal struct RIL_CMD
    {
        internal int Id;
        internal RIL_CMD_TYPE Type;
        internal RIL_RESULT Result;

        /// <summary>
        /// No request: Id 0, Type NONE and a Result that is not OK.
        /// </summary>
        internal static readonly RIL_CMD Empty = new RIL_CMD();
    }

    /// <summary>
    /// This is the enum of commands that can be sent to a call.
    /// </summary>
    internal enum RIL_CALLCMD
    {
        RELEASEHELD = 1,
        NOCARRIER = 2,
        ERROR = 3,
        NODIALTONE = 4,
        BUSY = 5,
        NOANSWER = 6,
        CALLABORTED = 7
    };
}
