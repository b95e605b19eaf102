/*
 * Declares the ril.dll entry points and the constants passed to or read back from them.
 * RIL_Initialize registers a result callback and a notify callback for the classes in a mask, and
 * returns the handle every other call takes; RIL_Deinitialize closes it. The Get functions take
 * only that handle and deliver their data to the result callback. The MAXLENGTH values size the
 * inline strings of the marshalled structs, and the RIL_PARAM flags are tested against a struct's
 * dwParams to see which members were filled.
 */
using System;
using System.Runtime.InteropServices;

namespace TaldeFen.Communication.RIL
{
    // See also: Microsoft Windows Mobile 2003 Software Development Kit
    // (SDK\Include\Windows Mobile 2003\ril.h)

    static class RILNative
    {
        /// <summary>
        /// Character counts used as ByValTStr SizeConst; each fixes a field's inline width and so
        /// every later field offset. With CharSet.Ansi, RILEQUIPMENTINFO is 4 + 4 + 4 × 128 = 520
        /// bytes and RILOPERATORNAMES is 8 + 32 + 16 + 16 + 8 = 80 bytes.
        /// </summary>
        internal const int MAXLENGTH_OPERATOR_LONG = 32;
        internal const int MAXLENGTH_OPERATOR_SHORT = 16;
        internal const int MAXLENGTH_OPERATOR_NUMERIC = 16;
        internal const int MAXLENGTH_OPERATOR_COUNTRY_CODE = 8;
        internal const int MAXLENGTH_BCCH = 48;
        internal const int MAXLENGTH_NMR = 16;
        internal const int MAXLENGTH_EQUIPINFO = 128;
        internal const int MAXLENGTH_DESCRIPTION = 256;
        internal const int MAXLENGTH_ADDRESS = 256;
        internal const int MAXLENGTH_SUBADDR = 256;
        /// <summary>
        /// Masks a notification code down to its class: RIL_NOTIFY_RING 0x00010001 &amp; 0xFFFF0000
        /// = 0x00010000, which is RIL_NCLASS_CALLCTRL.
        /// </summary>
        internal const uint NCLASS_FROM_NOTIFICATION = 0xFFFF0000;
        internal const uint S_OK = 0;

        internal const int RIL_PORT1 = 1;
        internal const int RIL_FUNCTION_TIMEOUT = 4000;

        /*
         * DWORD defines for the function result notification classes
         */
        internal const uint RIL_NCLASS_FUNCRESULT = 0x00000000;

        /*
         * DWORD defines for notification classes
         */
        internal const uint RIL_NCLASS_CALLCTRL = 0x00010000;
        internal const uint RIL_NCLASS_MESSAGE = 0x00020000;
        internal const uint RIL_NCLASS_NETWORK = 0x00040000;

        internal const uint RIL_NCLASS_SUPSERVICE = 0x00080000;
        internal const uint RIL_NCLASS_PHONEBOOK = 0x00100000;

        internal const uint RIL_NCLASS_SIMTOOLKIT = 0x00200000;
        internal const uint RIL_NCLASS_MISC = 0x00400000;
        internal const uint RIL_NCLASS_RADIOSTATE = 0x00800000;
        internal const uint RIL_NCLASS_DEVSPECIFIC = 0x80000000;

        /// <summary>
        /// Bits 16 to 23, CALLCTRL through RADIOSTATE, for the class mask of RIL_Initialize;
        /// DEVSPECIFIC's top bit lies outside it. Classes combine by OR, e.g. CALLCTRL | SUPSERVICE
        /// = 0x00090000.
        /// </summary>
        internal const uint RIL_NCLASS_ALL = 0x00FF0000;

        /*
         * This DWORD defines all the valid Call manipulation commands that can be
         * sent by RIL_ManageCalls.
         */
        internal const uint RIL_CALLCMD_RELEASEHELD = 0x00000001;
        /// <summary>
        /// Sequential codes for dwCommand of RIL_ManageCalls, not bits: ORing 1 and 2 gives 3,
        /// RELEASECALL. The call id for RELEASECALL goes in dwID.
        /// </summary>
        internal const uint RIL_CALLCMD_RELEASEACTIVE_ACCEPTHELD = 0x00000002;
        internal const uint RIL_CALLCMD_RELEASECALL = 0x00000003;          //Release a call based on specified id
        internal const uint RIL_CALLCMD_HOLDACTIVE_ACCEPTHELD = 0x00000004;
        internal const uint RIL_CALLCMD_HOLDALLBUTONE = 0x00000005;          //Send second call INVITE instead of holding active call
        internal const uint RIL_CALLCMD_ADDHELDTOCONF = 0x00000006;          //Bring a held call into a multi-way call
        internal const uint RIL_CALLCMD_ADDHELDTOCONF_DISCONNECT = 0x00000007; //Bring a held call into a multi-way call and disconnect
        internal const uint RIL_CALLCMD_INVOKECCBS = 0x00000008;          //Request the network provider to callback

        /*
         * These are notification codes that get sent in all notifications.
         * They denote not what changed, but how much info the notif contains.
         */
        internal const uint RIL_NOTIFY_RING = 0x00010001;
        /// <summary>
        /// The high word is the class and the low word a running number within it, so 0x00010002
        /// belongs to CALLCTRL.
        /// </summary>
        internal const uint RIL_NOTIFY_CONNECT = 0x00010002;
        internal const uint RIL_NOTIFY_DISCONNECT = 0x00010003;
        internal const uint RIL_NOTIFY_DATASVCNEGOTIATED = 0x00010004;
        internal const uint RIL_NOTIFY_CALLSTATECHANGED = 0x00010005;
        internal const uint RIL_NOTIFY_EMERGENCYMODEENTERED = 0x00010006;
        internal const uint RIL_NOTIFY_EMERGENCYMODEEXITED = 0x00010007;
        internal const uint RIL_NOTIFY_EMERGENCYHANGUP = 0x00010008;
        internal const uint RIL_NOTIFY_HSCSDPARAMSNEGOTIATED = 0x00010009;
        internal const uint RIL_NOTIFY_DIAL = 0x0001000a;
        internal const uint RIL_NOTIFY_CALLPROGRESSINFO = 0x0001000b;
        internal const uint RIL_NOTIFY_CURRENTLINECHANGED = 0x0001000c;
        internal const uint RIL_NOTIFY_MESSAGE = 0x00020001;
        internal const uint RIL_NOTIFY_BCMESSAGE = 0x00020002;
        internal const uint RIL_NOTIFY_STATUSMESSAGE = 0x00020003;
        internal const uint RIL_NOTIFY_MSGSTORED = 0x00020004;
        internal const uint RIL_NOTIFY_MSGDELETED = 0x00020005;
        internal const uint RIL_NOTIFY_MSGSTORAGECHANGED = 0x00020006;
        internal const uint RIL_NOTIFY_MESSAGE_IN_SIM = 0x00020007;
        internal const uint RIL_NOTIFY_BCMESSAGE_IN_SIM = 0x00020008;
        internal const uint RIL_NOTIFY_STATUSMESSAGE_IN_SIM = 0x00020009;

        internal const uint RIL_NOTIFY_REGSTATUSCHANGED = 0x00040001;
        internal const uint RIL_NOTIFY_CALLMETER = 0x00040002;
        internal const uint RIL_NOTIFY_CALLMETERMAXREACHED = 0x00040003;
        internal const uint RIL_NOTIFY_GPRSREGSTATUSCHANGED = 0x00040004;
        /// <summary>
        /// Caller id and call waiting codes carry the SUPSERVICE class 0x00080000, not CALLCTRL, so
        /// the RIL_Initialize mask needs that bit for them to arrive.
        /// </summary>
        internal const uint RIL_NOTIFY_CALLERID = 0x00080001;
        internal const uint RIL_NOTIFY_DIALEDID = 0x00080002;
        internal const uint RIL_NOTIFY_CALLWAITING = 0x00080003;
        internal const uint RIL_NOTIFY_SUPSERVICEDATA = 0x00080004;
        internal const uint RIL_NOTIFY_PHONEBOOKENTRYSTORED = 0x00100001;
        internal const uint RIL_NOTIFY_PHONEBOOKENTRYDELETED = 0x00100002;
        internal const uint RIL_NOTIFY_PHONEBOOKSTORAGECHANGED = 0x00100003;
        internal const uint RIL_NOTIFY_SIMTOOLKITCMD = 0x00200001;
        internal const uint RIL_NOTIFY_SIMTOOLKITCALLSETUP = 0x00200002;
        internal const uint RIL_NOTIFY_SIMTOOLKITEVENT = 0x00200003;
        internal const uint RIL_NOTIFY_SIMTOOLKITSESSIONEND = 0x00200004;
        internal const uint RIL_NOTIFY_RADIOEQUIPMENTSTATECHANGED = 0x00800001;
        internal const uint RIL_NOTIFY_RADIOPRESENCECHANGED = 0x00800002;
        internal const uint RIL_NOTIFY_SIMNOTACCESSIBLE = 0x00400001;
        internal const uint RIL_NOTIFY_DTMFSIGNAL = 0x00400002;
        internal const uint RIL_NOTIFY_GPRSCLASS_NETWORKCHANGED = 0x00400003;
        internal const uint RIL_NOTIFY_GPRSCLASS_RADIOCHANGED = 0x00400004;
        internal const uint RIL_NOTIFY_SIGNALQUALITY = 0x00400005;

        /*
         * This DWORD flags each member of the RIL_CALLINFO structure.
         */
        internal const uint RIL_PARAM_CI_ID = 0x00000001;
        /// <summary>
        /// Bits of RILCALLINFO.dwParams; a member is meaningful only when its bit is set. For
        /// example, 0x25 = 0x20 | 0x04 | 0x01 marks the address, status and id.
        /// </summary>
        internal const uint RIL_PARAM_CI_DIRECTION = 0x00000002;
        internal const uint RIL_PARAM_CI_STATUS = 0x00000004;
        internal const uint RIL_PARAM_CI_TYPE = 0x00000008;
        internal const uint RIL_PARAM_CI_MULTIPARTY = 0x00000010;
        internal const uint RIL_PARAM_CI_ADDRESS = 0x00000020;
        internal const uint RIL_PARAM_CI_DESCRIPTION = 0x00000040;
        internal const uint RIL_PARAM_CI_CPISTATUS = 0x00000080;
        internal const uint RIL_PARAM_CI_DISCONNECTCODE = 0x00000100;
        internal const uint RIL_PARAM_CI_PRIORITY = 0x00000200;

        /*
         * This DWORD flags each member of the RIL_EQUIPMENTINFO structure.
         */
        internal const int RIL_PARAM_EI_MANUFACTURER = 0x00000001;
        /// <summary>
        /// These are int while the dwParams fields are uint, so a test needs a cast;
        /// RIL_PARAM_EI_ALL 0xF is the OR of the four, one per string field.
        /// </summary>
        internal const int RIL_PARAM_EI_MODEL = 0x00000002;
        internal const int RIL_PARAM_EI_REVISION = 0x00000004;
        internal const int RIL_PARAM_EI_SERIALNUMBER = 0x00000008;
        internal const int RIL_PARAM_EI_ALL = 0x0000000F;

        /// <summary>
        /// One bit per RILSUBSCRIBERINFO member after dwParams, in declaration order; the six OR to
        /// 0x3F.
        /// </summary>
        internal const int RIL_PARAM_SI_ADDRESS = 0x00000001;
        internal const int RIL_PARAM_SI_DESCRIPTION = 0x00000002;
        internal const int RIL_PARAM_SI_SPEED = 0x00000004;
        internal const int RIL_PARAM_SI_SERVICE = 0x00000008;
        internal const int RIL_PARAM_SI_ITC = 0x00000010;
        internal const int RIL_PARAM_SI_ADDRESSID = 0x00000020;
        internal const int RIL_PARAM_SI_ALL = 0x0000003F;

         internal const int RIL_PARAM_EQUIPMENTSTATE_RADIOSUPPORT = 0x00000001;
        internal const int RIL_PARAM_EQUIPMENTSTATE_EQSTATE = 0x00000002;
        internal const int RIL_PARAM_EQUIPMENTSTATE_READYSTATE = 0x00000004;
        internal const int RIL_PARAM_EQUIPMENTSTATE_ALL = 0x00000007;

        /// <summary>
        /// For RILADDRESS.dwParams, sAddress is valid only when 0x4 is set; a value of 0x3 gives
        /// type and plan but no address text.
        /// </summary>
        internal const int RIL_PARAM_A_TYPE = 0x00000001;
        internal const int RIL_PARAM_A_NUMPLAN = 0x00000002;
        internal const int RIL_PARAM_A_ADDRESS = 0x00000004;
        internal const int RIL_PARAM_A_ALL = 0x00000007;

        internal const int RIL_PARAM_RPI_ADDRESS = 0x00000001;
        internal const int RIL_PARAM_RPI_SUBADDRESS = 0x00000002;
        internal const int RIL_PARAM_RPI_DESCRIPTION = 0x00000004;
        internal const int RIL_PARAM_RPI_VALIDITY = 0x00000008;
        internal const int RIL_PARAM_RPI_ALL = 0x0000000F;

        /// <summary>
        /// The caller-info bit covers the nested RILREMOTEPARTYINFO, which has its own dwParams
        /// read with the RPI bits.
        /// </summary>
        internal const int RIL_PARAM_CWI_CALLTYPE = 0x00000001;
        internal const int RIL_PARAM_CWI_CALLERINFO = 0x00000002;
        internal const int RIL_PARAM_CWI_ADDRESSID = 0x00000004;
        internal const int RIL_PARAM_CWI_ALL = 0x00000007;

        /// <summary>
        /// No access modifier, so private to RILNative; the six follow the RILSIGNALQUALITY members
        /// after dwParams in order.
        /// </summary>
        const int RIL_PARAM_SQ_SIGNALSTRENGTH = 0x00000001;
        const int RIL_PARAM_SQ_MINSIGNALSTRENGTH = 0x00000002;
        const int RIL_PARAM_SQ_MAXSIGNALSTRENGTH = 0x00000004;
        const int RIL_PARAM_SQ_BITERRORRATE = 0x00000008;
        const int RIL_PARAM_SQ_LOWSIGNALSTRENGTH = 0x00000010;
        const int RIL_PARAM_SQ_HIGHSIGNALSTRENGTH = 0x00000020;
        const int RIL_PARAM_SQ_ALL = 0x0000003F;

        /// <summary>
        /// Bits 0x1 to 0x800 match, in order, the twelve members RILCELLTOWERINFO declares after
        /// dwParams; ALL 0x7FFFF sets 19 bits.
        /// </summary>
        const int RIL_PARAM_CTI_MOBILECOUNTRYCODE = 0x00000001;
        const int RIL_PARAM_CTI_MOBILENETWORKCODE = 0x00000002;
        const int RIL_PARAM_CTI_LOCATIONAREACODE = 0x00000004;
        const int RIL_PARAM_CTI_CELLID = 0x00000008;
        const int RIL_PARAM_CTI_BASESTATIONID = 0x00000010;
        const int RIL_PARAM_CTI_BROADCASTCONTROLCHANNEL = 0x00000020;
        const int RIL_PARAM_CTI_RXLEVEL = 0x00000040;
        const int RIL_PARAM_CTI_RXLEVELFULL = 0x00000080;
        const int RIL_PARAM_CTI_RXLEVELSUB = 0x00000100;
        const int RIL_PARAM_CTI_RXQUALITY = 0x00000200;
        const int RIL_PARAM_CTI_RXQUALITYFULL = 0x00000400;
        const int RIL_PARAM_CTI_RXQUALITYSUB = 0x00000800;
        const int RIL_PARAM_CTI_IDLETIMESLOT = 0x00001000;
        const int RIL_PARAM_CTI_TIMINGADVANCE = 0x00002000;
        const int RIL_PARAM_CTI_GPRSCELLID = 0x00004000;
        const int RIL_PARAM_CTI_GPRSBASESTATIONID = 0x00008000;
        const int RIL_PARAM_CTI_NUMBCCH = 0x00010000;
        const int RIL_PARAM_CTI_NMR = 0x00020000;
        const int RIL_PARAM_CTI_BCCH = 0x00040000;
        const int RIL_PARAM_CTI_ALL = 0x0007FFFF;

         /*
         * DWORD flags for each member of the RIL_OPERATORNAME structure
         */
        const int RIL_PARAM_ON_LONGNAME = 0x00000001;
        const int RIL_PARAM_ON_SHORTNAME = 0x00000002;
        const int RIL_PARAM_ON_NUMNAME = 0x00000004;
        const int RIL_PARAM_ON_COUNTRY_CODE = 0x00000008;
        const int RIL_PARAM_ON_GSM_ACT = 0x00000010;
        const int RIL_PARAM_ON_GSMCOMPACT_ACT = 0x00000020;
        const int RIL_PARAM_ON_UMTS_ACT = 0x00000040;
        const int RIL_PARAM_ON_ALL = 0x0000007F;

        /**
        * This DWORD defines the possible values for the dwStatus member
        * of the RILCALLINFO structure.
        */
        internal const uint RIL_CALLSTAT_ACTIVE = 0x00000001;
        internal const uint RIL_CALLSTAT_ONHOLD = 0x00000002;
        internal const uint RIL_CALLSTAT_DIALING = 0x00000003;
        internal const uint RIL_CALLSTAT_ALERTING = 0x00000004;
        internal const uint RIL_CALLSTAT_INCOMING = 0x00000005;
        internal const uint RIL_CALLSTAT_WAITING = 0x00000006;

        /*
         * This DWORD defines the possible values for the dwStatus member
         * of the RILCALLINFO structure.
         */
        internal const uint RIL_CPISTAT_UNKNOWN = 0x00000000;
        /// <summary>
        /// Call progress states reuse 1 to 4 from the RIL_CALLSTAT set (1 is NEW_OUTGOING here,
        /// ACTIVE there), so the set a value belongs to comes from the field it was read from.
        /// </summary>
        internal const uint RIL_CPISTAT_NEW_OUTGOING = 0x00000001;
        internal const uint RIL_CPISTAT_NEW_INCOMING = 0x00000002;
        internal const uint RIL_CPISTAT_CONNECTED = 0x00000003;
        internal const uint RIL_CPISTAT_DISCONNECTED = 0x00000004;

        /*
         * This DWORD defines the possible values for the dwType member
         * of the RILCALLINFO structure.
         */
        internal const uint RIL_CALLTYPE_UNKNOWN = 0x00000000;
        internal const uint RIL_CALLTYPE_VOICE = 0x00000001;
        internal const uint RIL_CALLTYPE_DATA = 0x00000002;
        internal const uint RIL_CALLTYPE_FAX = 0x00000003;

        /*
         * This DWORD defines the possible values for the dwDirection member
         * of the RILCALLINFO structure.
         */
        internal const uint RIL_CALLDIR_INCOMING = 0x00000001;
        internal const uint RIL_CALLDIR_OUTGOING = 0x00000002;

        internal const uint CDMA_RADIOS = 0x0002B820;
        internal const uint GSM_RADIOS = 0x0206C7D8;
        internal const uint CDMA_RADIOS_GLOBAL_MODE = 0x0646C7D8;
        internal const uint GSM_RADIOS_GLOBAL_MODE = 0x0042B838;

        /// <summary>
        /// Opens a session and returns its handle in lphRil. pfnResult and pfnNotify are native
        /// function pointers; if they come from delegates via
        /// Marshal.GetFunctionPointerForDelegate, those delegates must stay referenced until
        /// RIL_Deinitialize, or the collector may free them while RIL still calls back. dwParam
        /// comes back unchanged in both callbacks.
        /// </summary>
        [DllImport("ril.dll")]
        internal static extern uint RIL_Initialize(uint dwIndex, IntPtr pfnResult, IntPtr pfnNotify, uint dwNotificationClasses, uint dwParam, out IntPtr lphRil);
        /// <summary>
        /// dwID is the id of the call to act on, as reported in RILCALLINFO.dwID.
        /// </summary>
        [DllImport("ril.dll")]
        internal static extern uint RIL_ManageCalls(IntPtr hRil, uint dwCommand, uint dwID);
        [DllImport("ril.dll")]
        internal static extern uint RIL_Hangup(IntPtr hRil);
        /// <summary>
        /// Closes the handle from RIL_Initialize; it must not be used afterwards, and only after
        /// this may the callback delegates be released.
        /// </summary>
        [DllImport("ril.dll")]
        internal static extern uint RIL_Deinitialize(IntPtr hRil);
        /// <summary>
        /// Each Get function returns at once, and the data arrives later in the result callback,
        /// whose hrCmdID equals the value returned here. RIL_CMD keeps that value in Id with the
        /// request kind (EQUIPMENTINFO, CELLTOWERINFO, USERIDENTITY, EQUIPMENTSTATE or CALLLIST) so
        /// the answer can be matched and its buffer read as the right struct.
        /// </summary>
        [DllImport("ril.dll")]
        internal static extern uint RIL_GetEquipmentInfo(IntPtr hRil);
        [DllImport("ril.dll")]
        internal static extern uint RIL_GetCellTowerInfo(IntPtr hRil);
        [DllImport("ril.dll")]
        internal static extern uint RIL_GetUserIdentity(IntPtr hRil);
        [DllImport("ril.dll")]
        internal static extern uint RIL_GetEquipmentState(IntPtr hRil);
        // with function result notification
        [DllImport("ril.dll")]
        internal static extern uint RIL_GetCallList(IntPtr hRil);
    }
}
