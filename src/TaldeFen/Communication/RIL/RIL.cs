using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace TaldeFen.Communication.RIL
{
	/// <summary>
	/// Represents a GSM call.
	/// </summary>
	public class Call
	{
		/// <summary>
		/// Holds one call's RIL id, remote caller id, direction and type.
		/// </summary>
		public Call (string CallerID, CallDirection Direction, uint CallID, CallType Type)
		{
			this._CallID		= CallID;
			this._CallerID 		= CallerID;
			this._Direction 	= Direction;
			this._Type			= Type;
		}

        private uint _CallID;
		/// <summary>
		/// Gets the id of this call.
		/// </summary>
        public uint CallID
		{
			get { return this._CallID; }
		}

		private string _CallerID = String.Empty;
		/// <summary>
		/// Gets the remote party's caller id.
		/// </summary>
		public string CallerID
		{
			get { return _CallerID; }
		}

		private CallDirection _Direction;
		/// <summary>
		/// Gets a weather the call was outgoing or ingoing.
		/// </summary>
		public CallDirection Direction
		{
			get { return _Direction; }
		}

		private CallType _Type;
		/// <summary>
		/// Gets the type of the call.
		/// </summary>
		public CallType Type
		{
			get { return _Type; }
		}

		
		/// <summary>
		/// 	Hangs up a call.
		/// </summary>
		public void HangUp()
		{
			//Call the RIL hangup method
			RILNative.RIL_ManageCalls(RILManaged.hRil, 
				RILNative.RIL_CALLCMD_RELEASECALL, 
				this.CallID);

			// The hang-up request is sent again on a background thread so the caller does not
			// block.
			Thread hangup = new Thread(new ThreadStart(HangUpThreadProc));
			hangup.Start();
		}
        

		private void HangUpThreadProc()
		{
			// sometimes RIL_ManageCalls "freezes"
			// returns OK, but sstill call is heppening (!), exit only when RIL is destroed
			for (int i=0; i<6; i++)
			{
				// The request is sent 6 times at 500 ms intervals, about 3 s in total. The
				// disconnected event then fires whatever the results were.
				RILNative.RIL_ManageCalls(RILManaged.hRil,
				RILNative.RIL_CALLCMD_RELEASECALL,
				this.CallID);

				Thread.Sleep(500);
			}

			RILManaged.Instance.RaiseDisconnectedEvent(this.CallerID);
		}
	}

	public class CallEventArgs : EventArgs
	{
		public CallEventArgs(string CallerID, CallDirection Direction, uint CallId, CallType Type)
		{
			_Call = new Call(CallerID, Direction, CallId, Type);
		}

		Call _Call;
		public Call Call
		{
			get { return _Call; }
		}
	}
}
