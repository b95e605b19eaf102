/*
 * Event data carrying a step number and optional data. The step-only constructor leaves Data null,
 * and the single-object constructor wraps its value in a one-element array.
 */
using System;

namespace Draridex.Mobile.Threading
{
    public class ProgressEventArgs : EventArgs
    {
        private int _Step;
        private object[] _Data;

        public int Step
        {
            get { return _Step; }
        }

        public object[] Data
        {
            get { return _Data; }
        }

        public ProgressEventArgs(int Step)
        {
            _Step = Step;
        }

        public ProgressEventArgs(int Step, object[] Data)
            : this(Step)
        {
            _Data = Data;
        }

        public ProgressEventArgs(int Step, object Data)
            : this(Step, new object[] { Data })
        {
        }
    }
}
