using System;
using System.Collections.Generic;
using System.Threading;
using Draridex.Mobile.Threading;
using TaldeFen.Communication.RIL;
using Xunit;

namespace PDF_Scanner.Tests
{
    /// <summary>
    /// Runs against the radio stand-in (stubs/native/ril.c, libril.so beside the test assembly).
    /// </summary>
    public class RadioTests
    {
        private const string Caller = "+15551234";

        [Fact]
        public void IncomingCallIsHungUpAndDisconnected()
        {
            // A radio left by another test was started without a caller and would not ring.
            RILManaged.Instance.Dispose();
            // The stand-in reads RIL_STUB_CALLER in RIL_Initialize. It is cleared again so a radio
            // started later in this process does not ring.
            Environment.SetEnvironmentVariable("RIL_STUB_CALLER", Caller);
            RILManaged radio = RILManaged.Instance;
            Environment.SetEnvironmentVariable("RIL_STUB_CALLER", null);
            Assert.True(radio.Initialized);

            Call call = null;
            string disconnected = null;
            ManualResetEvent rang = new ManualResetEvent(false);
            ManualResetEvent ended = new ManualResetEvent(false);
            radio.IncomingCall += delegate(object sender, CallEventArgs e) { call = e.Call; rang.Set(); };
            radio.Disconnected += delegate(object sender, string callerId) { disconnected = callerId; ended.Set(); };
            try
            {
                radio.StartListeningThread();
                Assert.True(rang.WaitOne(5000), "no incoming call");
                Assert.Equal(Caller, call.CallerID);
                // Once a poll has listed the call, other replies must not read as "no calls".
                Thread.Sleep(1000);
                Assert.True(radio.IsRadioPresent);
                Assert.Equal("001010000000001", radio.SubscriberNumber);
                Assert.Null(disconnected);
                call.HangUp();
                // The library reports the disconnect at the latest about 3 s after HangUp.
                Assert.True(ended.WaitOne(10000), "no disconnect");
                Assert.Equal(Caller, disconnected);
            }
            finally
            {
                radio.Dispose();
            }
        }

        [Fact]
        public void ProgressReportsStepsDataAndCancel()
        {
            List<string> seen = new List<string>();
            bool canceled;
            using (Progress progress = new Progress())
            {
                progress.Changed += delegate(object sender, ProgressEventArgs e)
                {
                    string data = e.Data == null ? "-" : String.Join(",", e.Data);
                    lock (seen) { seen.Add(((Progress)sender).State + " " + e.Step + " " + data); }
                };
                ManualResetEvent done = new ManualResetEvent(false);
                Thread work = progress.Start(delegate(ProgressHandle handle)
                {
                    handle.NextStep();
                    handle.NextStep();
                    handle.PassData("page");
                    handle.Cancel();
                    done.Set();
                });
                Assert.True(done.WaitOne(5000), "work did not run");
                // Joining the thread makes sure a Completed event would have been seen.
                Assert.True(work.Join(5000), "work did not end");
                canceled = progress.Canceled;
            }

            Assert.True(canceled);
            Assert.Equal(new string[] { "Begun 0 -", "Step 1 -", "Step 2 -", "Data 2 page", "Canceled 2 -" }, seen);
        }
    }
}
