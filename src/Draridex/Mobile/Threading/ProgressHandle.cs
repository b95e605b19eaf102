/*
 * Wraps a Progress and forwards every call to it unchanged. Begin and Complete are internal, so
 * code outside the assembly that holds a handle can only report steps, cancel, flag errors, pass
 * data and read Canceled.
 */
using System;

namespace Draridex.Mobile.Threading
{
    public class ProgressHandle : IDisposable
    {
        private Progress _Progress;

        internal ProgressHandle(Progress progress)
        {
            _Progress = progress;
        }

        internal void Begin()
        {
            _Progress.Begin();
        }

        internal void Complete()
        {
            _Progress.Complete();
        }

        internal void Complete(object value)
        {
            _Progress.Complete(value);
        }

        public void NextStep()
        {
            _Progress.NextStep();
        }

        public void NextStep(object value)
        {
            _Progress.NextStep(value);
        }

        public void Cancel()
        {
            _Progress.Cancel();
        }

        public void Cancel(object value)
        {
            _Progress.Cancel(value);
        }

        public void Error()
        {
            _Progress.Error();
        }

        public void Error(object value)
        {
            _Progress.Error(value);
        }

        public void PassData(object value)
        {
            _Progress.PassData(value);
        }

        public void PassPendingData()
        {
            _Progress.PassPendingData();
        }

        /// <summary>
        /// Disposing the handle disposes the wrapped Progress itself, so a using block around the
        /// handle ends that Progress.
        /// </summary>
        public void Dispose()
        {
            _Progress.Dispose();
        }

        public bool Canceled
        {
            get { return _Progress.Canceled; }
        }
    }
}
