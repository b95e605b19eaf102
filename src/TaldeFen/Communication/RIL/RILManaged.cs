/*
 * Wraps the native radio interface layer in a lazily created singleton and turns radio
 * notifications and polled call lists into IncomingCall and Disconnected events. Instance
 * registers two callbacks with RIL_Initialize. NotifyCallback_new handles unsolicited call
 * notifications, and ResultCallback_new handles replies to asynchronous commands. Getters such as
 * GetEquipmentState send a command, store its id in a RIL_CMD slot, and sleep in 100 ms steps
 * until the result callback matches that id, copies the reply into a field and marks the slot
 * done. StartListeningThread requests the call list every 500 ms, and each reply is compared with
 * the previous list. _ActiveIncomingCalls, guarded by _lock, holds the caller addresses already
 * announced, so each address raises IncomingCall once until a Disconnected event removes it.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using TaldeFen.Communication.RIL.Native;

namespace TaldeFen.Communication.RIL {
    /// <summary>
    /// RIL features wrapper class
    /// </summary>
    ///
    /// <remarks>Singleton</remarks>
    public partial class RILManaged:IDisposable{

        /// <summary>
        /// Native handle filled by RIL_Initialize; every native call below passes it, and being
        /// static it is shared by whatever instance is current.
        /// </summary>
        public static IntPtr hRil = IntPtr.Zero;
        /// <summary>
        /// Guards singleton creation and every read or write of _ActiveIncomingCalls; it is also
        /// held while IncomingCall and Disconnected handlers run.
        /// </summary>
        private static Object _lock = new Object();
        private static RILManaged _Instance = null;
        /// <summary>
        /// The delegates are kept in fields so they stay reachable while native code holds the
        /// function pointers made from them; a pointer alone does not keep its delegate from being
        /// collected.
        /// </summary>
        private RILNOTIFYCALLBACK NotifyCallbackHandle;
        private IntPtr NotifyCallbackPointer;
        private RILRESULTCALLBACK ResultCallbackHandle;
        private IntPtr ResultCallbackPointer;
        private RIL_CMD rilCmdOperator = RIL_CMD.Empty;
        /// <summary>
        /// Each slot records the Id of a pending command, its Type (NONE once the reply has been
        /// handled) and its Result, which is written by ResultCallback_new and read by the waiting
        /// getter.
        /// </summary>
        private RIL_CMD rilCmdEquipmentInfo = RIL_CMD.Empty;
        private RIL_CMD rilCmdEquipmentState = RIL_CMD.Empty;
        private RIL_CMD rilCmdUserIdentityInfo = RIL_CMD.Empty;
        /// <summary>
        /// Only the polling thread sets this slot's Id; ResultCallback_new compares each reply's
        /// command id with it to recognise call-list replies.
        /// </summary>
        private RIL_CMD rilCmdCallList = RIL_CMD.Empty;
        /// <summary>
        /// Caller addresses already announced through IncomingCall; it is created in Initialize and
        /// touched only under _lock.
        /// </summary>
        private List<string> _ActiveIncomingCalls;
        /// <summary>
        /// The list last handed to CallListChanged; a reply equal to it raises nothing.
        /// </summary>
        private List<RILCALLINFO> _LastCallList;

        /// <summary>
        /// Set from the equipment info reply: true when the serial number is empty or not all
        /// digits, and then CallListChanged skips its per-call checks for non-empty lists.
        /// </summary>
        private bool _IsCDMA = false;
        private RILOPERATORNAMES _vOperator;
        private RILCELLTOWERINFO _cellTowerInfo;
        private RILSIGNALQUALITY _signalQuality;

        /// <summary>
        /// Reply buffers filled by ResultCallback_new and read by the matching getter once its
        /// slot's Type becomes NONE.
        /// </summary>
        private RILEQUIPMENTINFO _equipmentInfo;
        private RILEQUIPMENTSTATE _equipmentState;
        private RILSUBSCRIBERINFO _subscriberInfo;
        private List<RILCALLINFO> _callList;
        /// <summary>
        /// First 15 bytes of the user identity reply, decoded as ASCII.
        /// </summary>
        private string _userIdentityInfo;

        private bool _Initialized = false;
        private bool _Disposed = false;
        /// <summary>
        /// Read by the polling loop through Running; Dispose clears it to end that loop.
        /// </summary>
        private bool running = true;

        /// <summary>
        /// Builds only the callback delegates and their pointers; the native layer is started by
        /// Initialize, the only place that constructs this class.
        /// </summary>
        private RILManaged()
        {
            // init callback for notification and initialize RIL Component
            NotifyCallbackHandle = NotifyCallback_new;
            NotifyCallbackPointer = Marshal.GetFunctionPointerForDelegate(NotifyCallbackHandle);

            ResultCallbackHandle = ResultCallback_new;
            ResultCallbackPointer = Marshal.GetFunctionPointerForDelegate(ResultCallbackHandle);
        }

        /// <summary>
        /// RIL singleton instanciation
        /// </summary>
        public static RILManaged Instance
        {
            get
            {
                // The check outside the lock is only a shortcut; Initialize repeats it under _lock
                // before creating anything. A failed instance is tried again.
                if (_Instance == null || !_Instance.Initialized){ Initialize();}
                // If RIL_Initialize failed, this returns an instance whose Initialized is false,
                // so callers must check it before use.
                return _Instance;
            }
        }

        #region Public Fields
       
        /// <summary>
        /// True if RIL features are well initialized
        /// </summary>
        public bool Initialized
        {
            get { return _Initialized; }
        }

        /// <summary>
        /// RIL features initialize
        /// </summary>
        private static void Initialize()
        {
            // The lock makes concurrent first accesses create and initialize a single instance.
            lock (_lock)
            {
                if (_Instance != null && _Instance.Initialized)
                {
                    return;
                }
                try
                {
                    // The instance must exist first because its callback pointers are passed to
                    // RIL_Initialize; on failure it stays in _Instance uninitialized and the next
                    // Instance access replaces it.
                    _Instance = new RILManaged();
                    // RIL_NCLASS_ALL subscribes to every notification class; NotifyCallback_new
                    // then filters by class and code.
                    uint dwRes = RILNative.RIL_Initialize(RILNative.RIL_PORT1, _Instance.ResultCallbackPointer, _Instance.NotifyCallbackPointer, RILNative.RIL_NCLASS_ALL, 0, out hRil);
                    if (dwRes != 0)
                    {
                        // A nonzero result becomes an exception carrying the code, and the empty
                        // catch below swallows it, so failure shows only as Initialized staying
                        // false.
                        throw new Exception(dwRes.ToString());
                    }
                    _Instance._ActiveIncomingCalls = new List<string>(0);
                    _Instance._LastCallList = new List<RILCALLINFO>(0);
                    // Set last, so Initialized is true only after native initialization succeeded
                    // and both lists exist.
                    _Instance._Initialized = true;

                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The threads to check periodically the RIL_GetCallList.
        /// </summary>
        public void StartListeningThread()
        {
            // Each call starts another polling thread; the loop runs until Dispose clears running.
            Thread threadGetCallerList = new Thread(this.GetCallerListThreadProc);
            threadGetCallerList.Priority = ThreadPriority.AboveNormal;
            // A background thread does not keep the process alive when Dispose is never called.
            threadGetCallerList.IsBackground = true;
            threadGetCallerList.Start();
        }

        #endregion

        #region Destructor
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Makes repeated calls, and calls on an instance that never initialized, do nothing.
            if (!_Initialized || _Disposed) { return; }
            // The polling loop notices this at its next check, within about one 500 ms sleep.
            running = false;
            if (hRil != IntPtr.Zero)
            {
                RILNative.RIL_Deinitialize(hRil);
            }
            _Initialized = false;
            _Disposed = true;
            // Clearing the singleton lets the next Instance access build and initialize a fresh
            // one.
            _Instance = null;
        }
        #endregion

        #region Callback Methods

        /// <summary>
        /// Called by RIL when a notification occurs. Raises the incoming call events.
        /// </summary>
        /// <param name="dwCode">Notification code</param>
        /// <param name="lpData">Pointer to buffer containing the data</param>
        /// <param name="cbData">Size of buffer in bytes</param>
        /// <param name="dwParam">Extra param</param>
        private void NotifyCallback_new(UInt32 dwCode, IntPtr lpData, UInt32 cbData, UInt32 dwParam)
        {
        	// The log line starts with the code in upper-case hex, for example 255 gives "FF ",
        	// and class and notification names are appended below.
        	string msg = Convert.ToString(dwCode, 16).ToUpper() + " ";
        	
        	// Masking keeps only the class bits, so the outer switch picks the notification class
        	// and each inner switch matches the exact code.
        	switch (dwCode & RILNative.NCLASS_FROM_NOTIFICATION) 
        	{
        		case RILNative.RIL_NCLASS_CALLCTRL:
	        		msg += "CALLCTRL ";
	        		switch (dwCode)
	        		{
	        			case RILNative.RIL_NOTIFY_CALLPROGRESSINFO:
		        			msg += "CALLPROGRESSINFO ";
							
							try
			                {
			                    // lpData is read as a call info structure; marshalling errors are
			                    // caught and logged so no exception returns into the native
			                    // caller.
			                    RILCALLINFO progressInfo = (RILCALLINFO)Marshal.PtrToStructure(lpData, typeof(RILCALLINFO));
			                    // dwParams is a bitmask of valid fields; the plain status is
			                    // tested before the CPI status, and both are read from dwStatus.
			                    if ((progressInfo.dwParams & RILNative.RIL_PARAM_CI_STATUS) == RILNative.RIL_PARAM_CI_STATUS)
			                    {
			                        msg += "CALL ";
			                        switch (progressInfo.dwStatus)
			                        {
			                            case RILNative.RIL_CALLSTAT_INCOMING:
			                                msg += "Incoming";
			                                // The event is raised only when both the address and
			                                // the call id are valid; otherwise the notification is
			                                // only logged.
			                                if ((progressInfo.dwParams & RILNative.RIL_PARAM_CI_ADDRESS) != 0 && (progressInfo.dwParams & RILNative.RIL_PARAM_CI_ID) != 0)
											{ RaiseIncomingCallEvent(progressInfo.raAddress.sAddress, progressInfo.dwID, CallType.CallStatIncoming); }
			                                break;
			                            
			                            case RILNative.RIL_CALLSTAT_WAITING:
			                                msg += "Waiting";
			                                if ((progressInfo.dwParams & RILNative.RIL_PARAM_CI_ADDRESS) != 0 && (progressInfo.dwParams & RILNative.RIL_PARAM_CI_ID) != 0)
			                                { RaiseIncomingCallEvent(progressInfo.raAddress.sAddress, progressInfo.dwID, CallType.CallStatWaiting); }
			                                break;

			                            default:
			                                msg += "UNHANDLED! ";
			                                break;
			                        }
			                    }
			                    else if ((progressInfo.dwParams & RILNative.RIL_PARAM_CI_CPISTATUS) == RILNative.RIL_PARAM_CI_CPISTATUS)
			                    {
			                        msg += "CPI ";
			                        switch (progressInfo.dwStatus)
			                        {
			                            case RILNative.RIL_CPISTAT_NEW_INCOMING:
			                                msg += "NewIncoming";
			                                if ((progressInfo.dwParams & RILNative.RIL_PARAM_CI_ADDRESS) != 0 && (progressInfo.dwParams & RILNative.RIL_PARAM_CI_ID) != 0)
			                                { RaiseIncomingCallEvent(progressInfo.raAddress.sAddress, progressInfo.dwID, CallType.CpiStatNewIncoming); }
			                                break;
			                        }
			                    }
			                }
			                catch (Exception ex)
			                {
			                    Log("catch: " + ex.Message);
			                }
	        			break;
	        			
	        			default:
	        			break;
	        		}
        		break;
        		
        		
        		case RILNative.RIL_NCLASS_SUPSERVICE:
	        		msg += "SUPSERVICE ";
	        		switch (dwCode)
	        		{
	        			case RILNative.RIL_NOTIFY_CALLERID:
		        			msg += "CALLERID ";
			                try
			                {
			                    // A caller-id notification carries no call id, so the fixed value
			                    // 1 is passed; because events are keyed by address, a number
			                    // already announced through call progress raises nothing more.
			                    RILREMOTEPARTYINFO callerInfo = (RILREMOTEPARTYINFO)Marshal.PtrToStructure(lpData, typeof(RILREMOTEPARTYINFO));
			                    if ((callerInfo.dwParams & RILNative.RIL_PARAM_RPI_ADDRESS) != 0)
			                    { RaiseIncomingCallEvent(callerInfo.raAddress.sAddress, 1, CallType.SuppNotifyCallerID); }
			                    msg += " " + callerInfo.wszDescription + "," + callerInfo.raAddress.sAddress;
			                }
			                catch (Exception ex)
			                {
			                    Log("catch: " + ex.Message);
			                }
			                break;

			            case RILNative.RIL_NOTIFY_CALLWAITING:
			                msg += "CALLWAITING ";

			                try
			                {
			                    // The caller info is nested in the call-waiting structure, and the
			                    // fixed call id 2 is passed.
			                    RILCALLWAITINGINFO callerInfo = (RILCALLWAITINGINFO)Marshal.PtrToStructure(lpData, typeof(RILCALLWAITINGINFO));
			                    if ((callerInfo.dwParams & RILNative.RIL_PARAM_CWI_CALLERINFO) != 0)
			                    { RaiseIncomingCallEvent(callerInfo.rrpiCallerInfo.raAddress.sAddress, 2, CallType.SuppNotifyCallWaiting); }
			                    msg += " " + callerInfo.rrpiCallerInfo.wszDescription + "," + callerInfo.rrpiCallerInfo.raAddress.sAddress;
			                }
			                catch (Exception ex)
			                {
			                    Log("catch: " + ex.Message);
			                }
			                break;
						default:
	        			break;
	        		}
        		break;
        		
        		default:
	        	break;
        }
        	
        // msg always holds at least the hex code, so every notification reaches Log.
        if (!String.IsNullOrEmpty(msg))
        {
        	Log("N: " + msg);
        }
        }

		// dwCode is the the code of the result message. E.G. a new CallList)
        // dwCode RIL_RESULT_FAILED, RIL_RESULT_OK, RIL_RESULT_ASYNC
        // lpData Data /CAllist) is here
        // hrCmdID is the command id returned when the command was sent
        private void ResultCallback_new(UInt32 dwCode, UInt32 hrCmdID, IntPtr lpData, UInt32 cbData, UInt32 dwParam)
        {

            // Only OK replies are handled; any other code leaves the pending slot untouched, so
            // the waiting getter times out with Result still ERROR.
            if (dwCode != (uint)RIL_RESULT.OK)
            {
                return;
            }
                if (cbData > 0)
                {
                    Log("R: hrCmdID=" + hrCmdID + ", cbData=" + cbData);

                    // A slot matches only while its Type is not NONE and its Id equals the reply's
                    // command id; the first matching branch wins.
                    if (rilCmdEquipmentInfo.Type != RIL_CMD_TYPE.NONE && rilCmdEquipmentInfo.Id == (int)hrCmdID)
                    {
                        _equipmentInfo = (RILEQUIPMENTINFO)Marshal.PtrToStructure(lpData, typeof(RILEQUIPMENTINFO));
                        string imei = _equipmentInfo.SerialNumber;
                        // A serial of digits only keeps _IsCDMA false; one containing a letter, or
                        // an empty one, sets it true.
                        if (!IsInteger(imei) ){imei = String.Empty;}
                      	_IsCDMA = (String.IsNullOrEmpty(imei));
                        // Result is written before Type, because the waiting loop exits as soon as
                        // Type is NONE and then reads Result.
                        rilCmdEquipmentInfo.Result = RIL_RESULT.OK;
                        rilCmdEquipmentInfo.Type = RIL_CMD_TYPE.NONE;
                    }
                    else if (rilCmdEquipmentState.Type != RIL_CMD_TYPE.NONE && rilCmdEquipmentState.Id == (int)hrCmdID)
                    {
                        _equipmentState = (RILEQUIPMENTSTATE)Marshal.PtrToStructure(lpData, typeof(RILEQUIPMENTSTATE));
                        rilCmdEquipmentState.Result = RIL_RESULT.OK;
                        rilCmdEquipmentState.Type = RIL_CMD_TYPE.NONE;
                    }
                    else if (rilCmdUserIdentityInfo.Type != RIL_CMD_TYPE.NONE && rilCmdUserIdentityInfo.Id == (int)hrCmdID)
                    {
                        // Exactly 15 bytes are copied from the reply and decoded as ASCII.
                        byte[] buffer = new byte[15];
                        Marshal.Copy(lpData, buffer, 0, 15);
                        _userIdentityInfo = System.Text.Encoding.ASCII.GetString(buffer, 0, buffer.Length);
                        rilCmdUserIdentityInfo.Result = RIL_RESULT.OK;
                        rilCmdUserIdentityInfo.Type = RIL_CMD_TYPE.NONE;
                    }
                    else if (rilCmdCallList.Type != RIL_CMD_TYPE.NONE && rilCmdCallList.Id == (int)hrCmdID)
                    {
                        _callList = GetCallList(lpData, cbData);
                        rilCmdCallList.Result = RIL_RESULT.OK;
                        rilCmdCallList.Type = RIL_CMD_TYPE.NONE;
                        
                    }
                }

            // Only the reply to the polled call list is a call list; other results carry other
            // structures. An empty reply yields an empty list, which CallListChanged reads as all
            // calls ended.
            if (rilCmdCallList.Id != (int)hrCmdID) { return; }
            // The reply is parsed again here, and CallListChanged runs only when ArrayEquals
            // reports a difference from _LastCallList.
            List<RILCALLINFO> newCallList = GetCallList(lpData, cbData);
            if (!ArrayEquals<RILCALLINFO>(newCallList.ToArray(), _LastCallList.ToArray()))
            {
                CallListChanged(newCallList);
            }
        }

        /// <summary>
        /// Analyse the list of RIL CAll  and raise Event. Let say : Check Modification in the incomming list .
        /// </summary>
        private void CallListChanged(List<RILCALLINFO> newList)
        {
            // An empty list means no calls remain, so every announced caller gets a Disconnected
            // event.
            if (newList.Count == 0)
            {
                RaiseDisconnectedEventForAll();
            }
            else
            {
                // This returns before _LastCallList is updated, so on such a device the same
                // non-empty list counts as changed at every poll.
                if (_IsCDMA) { return; }
                string[] activeIncomingCalls;
                lock (_lock)
                {
                    // A snapshot is taken because RaiseDisconnectedEvent removes entries from the
                    // live list while this loop runs.
                    activeIncomingCalls = new string[_ActiveIncomingCalls.Count];
                    if (_ActiveIncomingCalls.Count > 0)
                        _ActiveIncomingCalls.CopyTo(activeIncomingCalls);
                }
                foreach (string activeCall in activeIncomingCalls)
                {
                    // found ends true only if some entry's address equals the announced one; for
                    // example, an active "A" against entries "B" and "A" is false and then true,
                    // so no disconnect is raised.
                    bool found = true;
                    for (int j = 0; j < newList.Count; j++)
                    {
                        RILCALLINFO info = newList[j];
                        found = activeCall.Equals(info.raAddress.sAddress);
                        if (found) { break; }
                    }
                    if (!(found)) { RaiseDisconnectedEvent(activeCall); }
                }
                // Every incoming or waiting entry is passed on, and RaiseIncomingCallEvent drops
                // addresses already announced, so only new callers raise IncomingCall.
                for (int i = 0; i < newList.Count; i++)
                {
                    RILCALLINFO info = newList[i];
                    if ((info.dwParams & RILNative.RIL_PARAM_CI_STATUS) == RILNative.RIL_PARAM_CI_STATUS)
                    {
                        //CIS_INCOMING  5 --- CIS_WAITING   6
                        if (info.dwStatus == RILNative.RIL_CALLSTAT_INCOMING)
                        { RaiseIncomingCallEvent(info.raAddress.sAddress, info.dwID, CallType.CallStatIncoming); }
                        else if (info.dwStatus == RILNative.RIL_CALLSTAT_WAITING)
                        { RaiseIncomingCallEvent(info.raAddress.sAddress, info.dwID, CallType.CallStatWaiting); }
                    }
                    else if ((info.dwParams & RILNative.RIL_PARAM_CI_CPISTATUS) == RILNative.RIL_PARAM_CI_CPISTATUS)
                    {
                        //  RIL_CPI_NEWINCOMING  
                        if (info.dwStatus == RILNative.RIL_CPISTAT_NEW_INCOMING)
                        { RaiseIncomingCallEvent(info.raAddress.sAddress, info.dwID, CallType.CpiStatNewIncoming); }
                    }
                }
            }
            // Stored so the next poll's reply is compared with this list.
            _LastCallList = newList;
        }

        private void RaiseDisconnectedEventForAll()
        {
            lock (_lock)
            {
                // The loop runs over a copy because Remove changes the list; handlers run while
                // _lock is held.
                foreach (string callerId in _ActiveIncomingCalls.ToArray())
                {
                    _ActiveIncomingCalls.Remove(callerId);
                    if (Disconnected != null) { Disconnected(this, callerId); }
                }
            }
        }

        /// <summary>
        /// Raise event Disconnected 
        /// </summary>
        internal void RaiseDisconnectedEvent(string callerId)
        {
            lock (_lock)
            {
                // An address that was never announced, or was already removed, is ignored, so each
                // announced caller gets at most one Disconnected event.
                if (_ActiveIncomingCalls.Contains(callerId))
                {
                    _ActiveIncomingCalls.Remove(callerId);
                    if (Disconnected != null) { Disconnected(this, callerId); }
                }
            }
        }

        /// <summary>
        /// Raise event Incoming Call
        /// </summary>
        /// <param name="callerId">The caller identifier</param>
        /// <param name="callId">The call identifier</param>
        /// <param name="type">Call Type</param>
        private void RaiseIncomingCallEvent(string callerId, uint callId, CallType type)
        {
            lock (_lock)
            {
                // The address is the key, so two calls from the same address count as one until it
                // is disconnected.
                if (!_ActiveIncomingCalls.Contains(callerId))
                {
                    _ActiveIncomingCalls.Add(callerId);
                    if (IncomingCall != null)
                    {
                        // The handler runs inside _lock, so a slow handler delays callbacks and
                        // other threads that need the lock.
                        IncomingCall(this, new CallEventArgs(callerId, CallDirection.Incoming, callId, type));
                    }
                }
            }
        }
        #endregion

        #region Incoming Events
		/// <summary>
        /// Raised when an incoming call status is updated
        /// </summary>
        public event IncomingCallEventHandler IncomingCall;
        /// <summary>
        /// Raised when an incoming call is disconnected
        /// </summary>
        public event DisconnectedCallEventHandler Disconnected;
        #endregion
        #region Public Methods
        /// <summary>
        /// Drop a specific call
        /// </summary>
        /// <param name="CallId">Call identifier to drop</param>
        /// <returns>DropCall operation result</returns>
        internal bool DropCall(uint CallId) { return DropCall(CallId, RILNative.RIL_CALLCMD_RELEASEHELD); }

        /// <summary>
        /// Drop a specific call
        /// </summary>
        /// <param name="CallId">Call identifier to drop</param>
        /// <returns>DropCall operation result</returns>
        internal bool DropCall(uint CallId, uint Command)
        {
            // A zero return is treated as success, and any other code is logged as an error.
            uint dwRes = RILNative.RIL_ManageCalls(hRil, Command, CallId);
            Log("Call RIL ManageCalls(CallId=" + CallId + "): " + dwRes);
            if (dwRes != 0) { Log("Error RIL DropCall: " + dwRes); }
            return dwRes == 0;
        }

        /// <summary>
        /// Subscriber identity (IMSI) of the device
        /// </summary>
        public string SubscriberNumber
        {
            // Blocks until the identity reply arrives or the wait limit passes, and returns an
            // empty string on failure or timeout.
            get
            {
                string result = String.Empty;
                GetIMSI(out result);
                return result;
            }
        }

        /// <summary>
        /// Determine if the device's radio has been turned on or off, if the device's radio hardware is present, the state of the radio hardware ready to perform functions, or if an emergency call has been set up.
        /// </summary>
        public bool IsRadioPresent
        {
            get
            {
                bool result = false;
                RILEQUIPMENTSTATE equipmentState;
                if (GetEquipmentState(out equipmentState))
                {
                    // The ready state is read only when its parameter bit is set; without it the
                    // property reports false.
                    if ((equipmentState.dwParams & RILNative.RIL_PARAM_EQUIPMENTSTATE_READYSTATE) == RILNative.RIL_PARAM_EQUIPMENTSTATE_READYSTATE)
                    {
                        result = ((equipmentState.dwReadyState & (uint)RIL_EQUIPMENT_READY_STATE.INITIALIZED) ==
(uint)RIL_EQUIPMENT_READY_STATE.INITIALIZED);
                    }
                }
                return result;
            }
        }

		

        /// <summary>
        /// Get the IMSI for each GSM subscription
        /// Get the iDENT Unit Identity for each iDEN subscription
        /// </summary>
        /// <param name="result"> Each 9-character subscriber identifier corresponds to a unique device</param>
        /// <returns>GetUserIdentity operation result</returns>
        protected bool GetIMSI(out string result)
        {
            result = String.Empty;

            // A zero command id means the request was not sent, so the method returns at once with
            // an empty result.
            uint hrCmdID = RILNative.RIL_GetUserIdentity(hRil);
            if (hrCmdID > 0)
            {
                rilCmdUserIdentityInfo.Result = RIL_RESULT.ERROR;
                rilCmdUserIdentityInfo.Id = (int)hrCmdID;
                rilCmdUserIdentityInfo.Type = RIL_CMD_TYPE.USERIDENTITY;
                // i counts waited milliseconds in 100 ms steps; if RIL_FUNCTION_TIMEOUT were 1000,
                // the loop would sleep at most 10 times.
                for (int i = 0; i < RILNative.RIL_FUNCTION_TIMEOUT; i += 100)
                {
                    if (rilCmdUserIdentityInfo.Type == RIL_CMD_TYPE.NONE) { break; }
                    Thread.Sleep(100);
                }
                // Result is reset before each request, so a timeout never reads an earlier OK.
                if (rilCmdUserIdentityInfo.Result == RIL_RESULT.OK)
                {result = _userIdentityInfo;}
            }
            // Returns true in every case, so callers must judge success by whether result is
            // empty.
            return true;
        }

        /// <summary>
        /// Returns the information about the Radio state
        /// </summary>
        public bool GetEquipmentState(out RILEQUIPMENTSTATE result)
        {
            result = new RILEQUIPMENTSTATE();

            // Same send-and-wait pattern as GetIMSI, using the equipment state slot.
            uint hrCmdID = RILNative.RIL_GetEquipmentState(hRil); ;
            if (hrCmdID > 0)
            {
                rilCmdEquipmentState.Result = RIL_RESULT.ERROR;
                rilCmdEquipmentState.Id = (int)hrCmdID; 
                rilCmdEquipmentState.Type = RIL_CMD_TYPE.EQUIPMENTSTATE;
                for (int i = 0; i < RILNative.RIL_FUNCTION_TIMEOUT; i += 100)
                {
                    if (rilCmdEquipmentState.Type == RIL_CMD_TYPE.NONE) { break; }
                    Thread.Sleep(100);
                }
                if (rilCmdEquipmentState.Result == RIL_RESULT.OK) { result = _equipmentState; }
            }

            // On failure or timeout result is still the freshly built structure, and its
            // Initialized value is what gets returned.
            return result.Initialized;
        }

        /// <summary>
        /// Returns the hardware specific equipment information
        /// </summary>
        /// <param name="result"> Result of request</param>
        /// <returns>GetEquipmentInfo operation result</returns>
        public bool GetEquipmentInfo(out RILEQUIPMENTINFO result)
        {
            result = new RILEQUIPMENTINFO();

            // Same send-and-wait pattern; its reply also sets _IsCDMA in ResultCallback_new.
            uint hrCmdID = RILNative.RIL_GetEquipmentInfo(hRil);
            if (hrCmdID > 0)
            {
                rilCmdEquipmentInfo.Result = RIL_RESULT.ERROR;
                rilCmdEquipmentInfo.Id = (int)hrCmdID;
                rilCmdEquipmentInfo.Type = RIL_CMD_TYPE.EQUIPMENTINFO;
                for (int i = 0; i < RILNative.RIL_FUNCTION_TIMEOUT; i += 100)
                {
                    if (rilCmdEquipmentInfo.Type == RIL_CMD_TYPE.NONE) { break; }
                    Thread.Sleep(100);
                }
                if (rilCmdEquipmentInfo.Result == RIL_RESULT.OK) { result = _equipmentInfo; }
            }

            return result.Initialized;
        }


		#endregion

        #region CallList
        private List<RILCALLINFO> GetCallList(IntPtr lpData, UInt32 cbData)
        {
            var callList = new List<RILCALLINFO>(0);
            try
            {
                // The buffer is read as back-to-back structures; any trailing bytes too short for
                // a whole one are ignored.
                int size = Marshal.SizeOf(typeof(RILCALLINFO)); // structure size
                // Example: if the structure size were 100 bytes, a cbData of 250 would give 2
                // entries.
                int tabcallInfofinal = (int)cbData / size ;     // number of structure in the buffer

                if (tabcallInfofinal > 0)
                {
                    for (int i = 0; i < tabcallInfofinal; i++) // Fetch  the structures from the buffer
                    {
                        // Each entry's address is the base plus i times the structure size,
                        // computed in 64 bits.
                        IntPtr newBufferIntPtr = new IntPtr(lpData.ToInt64() + (size * i));
                        callList.Add((RILCALLINFO)Marshal.PtrToStructure(newBufferIntPtr, typeof(RILCALLINFO)));
                    }
                }
            }
            catch { }

            // Errors are swallowed, so the caller gets every entry parsed before the failure, or
            // an empty list.
            return callList;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The main loop to collect the call list
        /// </summary>
        private void GetCallerListThreadProc()
        {
            // Each pass sleeps, then sends a call-list request and stores its command id; the
            // reply itself is handled in ResultCallback_new.
            while (Running)
            {
                Thread.Sleep(500);
                rilCmdCallList.Id = (int)RILNative.RIL_GetCallList(hRil);
            }
        }
        /// <summary>
        /// Trace hook
        /// </summary>
        /// <param name="value">Value to write</param>
        private void Log(string value)
        {
        }
        #endregion

        /// <summary>
        /// True if ril processing is running
        /// </summary>
        public bool Running
        {
            // Becomes false only through Dispose.
            get { return (running); }
        }
        /// <summary>
        /// Check if value is a fully numerical String.
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns>True if contains only numers</returns>
        public static bool IsInteger(String value)
        {
            // Null or empty input counts as not numeric.
            if (String.IsNullOrEmpty(value)) { return false; }
            foreach (char c in value)
            {
                // Char.IsDigit accepts any Unicode decimal digit, not only the ASCII 0 to 9.
                if (!Char.IsDigit(c)){ return false; }
            }
            return true;
        }
    }
}
