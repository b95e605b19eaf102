using System;
using System.Collections.Generic;
using System.Threading;

namespace Draridex.Mobile.Threading
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    /// <summary>
    /// The work run by Progress.Start. It reports through the handle it is given.
    /// </summary>
    public delegate void ProgressWork(ProgressHandle handle);

    public enum ProgressState
    {
        Begun,
        Step,
        Data,
        Completed,
        Canceled,
        Failed
    }

    /// <summary>
    /// Reports the steps of a piece of work through one Changed event. A listener reads State from
    /// the sender to tell what happened.
    /// </summary>
    public class Progress : IDisposable
    {
        private object _Lock = new object();
        private int _Step;
        private ProgressState _State;
        // Volatile because the work thread and its listeners read them while others set them.
        private volatile bool _Canceled;
        private volatile bool _Failed;
        private bool _Disposed;
        private List<object> _PendingData = new List<object>();

        public event ProgressEventHandler Changed;

        public ProgressState State
        {
            get { return _State; }
        }

        public bool Canceled
        {
            get { return _Canceled; }
        }

        /// <summary>
        /// Runs work on a new thread: Begin, work, then Complete unless the work canceled or
        /// failed. An exception thrown by the work is reported as Error(exception).
        /// </summary>
        public Thread Start(ProgressWork work)
        {
            // Reset here rather than in Begin, so a Cancel made right after Start returns holds.
            lock (_Lock)
            {
                _Step = 0;
                _Canceled = false;
                _Failed = false;
            }
            ProgressHandle handle = new ProgressHandle(this);
            Thread thread = new Thread(delegate()
            {
                handle.Begin();
                try
                {
                    work(handle);
                }
                catch (Exception ex)
                {
                    handle.Error(ex);
                }
                if (!_Canceled && !_Failed)
                {
                    handle.Complete();
                }
            });
            // A background thread does not keep the program open when it closes mid-work.
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        internal void Begin()
        {
            Raise(ProgressState.Begun, new ProgressEventArgs(_Step));
        }

        internal void Complete()
        {
            Raise(ProgressState.Completed, new ProgressEventArgs(_Step));
        }

        internal void Complete(object value)
        {
            Raise(ProgressState.Completed, new ProgressEventArgs(_Step, value));
        }

        public void NextStep()
        {
            Raise(ProgressState.Step, new ProgressEventArgs(Interlocked.Increment(ref _Step)));
        }

        public void NextStep(object value)
        {
            Raise(ProgressState.Step, new ProgressEventArgs(Interlocked.Increment(ref _Step), value));
        }

        public void Cancel()
        {
            _Canceled = true;
            Raise(ProgressState.Canceled, new ProgressEventArgs(_Step));
        }

        public void Cancel(object value)
        {
            _Canceled = true;
            Raise(ProgressState.Canceled, new ProgressEventArgs(_Step, value));
        }

        public void Error()
        {
            _Failed = true;
            Raise(ProgressState.Failed, new ProgressEventArgs(_Step));
        }

        public void Error(object value)
        {
            _Failed = true;
            Raise(ProgressState.Failed, new ProgressEventArgs(_Step, value));
        }

        /// <summary>
        /// Raises a Data event at once when someone listens; otherwise the value waits for
        /// PassPendingData.
        /// </summary>
        public void PassData(object value)
        {
            if (Changed == null)
            {
                lock (_Lock)
                {
                    if (!_Disposed) { _PendingData.Add(value); }
                }
                return;
            }
            Raise(ProgressState.Data, new ProgressEventArgs(_Step, value));
        }

        /// <summary>
        /// Nothing happens while nobody listens, so the values stay pending.
        /// </summary>
        public void PassPendingData()
        {
            object[] pending;
            if (Changed == null)
            {
                return;
            }
            lock (_Lock)
            {
                pending = _PendingData.ToArray();
                _PendingData.Clear();
            }
            Raise(ProgressState.Data, new ProgressEventArgs(_Step, pending));
        }

        public void Dispose()
        {
            lock (_Lock)
            {
                _Disposed = true;
                _PendingData.Clear();
                Changed = null;
            }
        }

        private void Raise(ProgressState state, ProgressEventArgs e)
        {
            ProgressEventHandler handler;
            lock (_Lock)
            {
                if (_Disposed) { return; }
                _State = state;
                handler = Changed;
            }
            // Called outside the lock, so a handler that waits on another thread (Control.Invoke)
            // cannot deadlock with that thread reporting too.
            if (handler != null) { handler(this, e); }
        }
    }
}
