/*
 * Reports the radio's identity and hangs up the first incoming call, while a Progress object
 * prints each stage to the console. Main subscribes to Changed, runs the radio work on the
 * background thread that Start returns, and waits for that thread with Join. The radio's
 * disconnect handler signals a ManualResetEvent, and the work waits on it for up to
 * WaitMilliseconds before disposing the radio.
 */
using System;
using System.Threading;
using Draridex.Mobile.Threading;
using TaldeFen.Communication.RIL;
using TaldeFen.Communication.RIL.Native;

namespace RadioExample
{
    /// <summary>
    /// Starts the radio library, prints what the radio tells about itself and hangs up an incoming
    /// call. With the radio stand-in, RIL_STUB_CALLER names the number that calls.
    /// </summary>
    class Program
    {
        // Long enough for the stand-in's call (about 1 s after start) to ring and be hung up.
        private const int WaitMilliseconds = 8000;

        static int Main(string[] args)
        {
            int exitCode = 0;
            Progress progress = new Progress();
            progress.Changed += delegate(object sender, ProgressEventArgs e)
            {
                string data = e.Data == null ? String.Empty : " data " + String.Join(", ", e.Data);
                // Raise passes the Progress itself as sender and sets State before calling
                // handlers, so the cast is valid and State matches this event.
                Console.WriteLine("progress: " + ((Progress)sender).State + " step " + e.Step + data);
            };

            Thread work = progress.Start(delegate(ProgressHandle handle)
            {
                RILManaged radio = RILManaged.Instance;
                if (!radio.Initialized)
                {
                    // exitCode is a captured local set on the work thread; Main reads it only
                    // after Join.
                    exitCode = 1;
                    // Error marks the work as failed, so Start does not raise Completed after this
                    // return.
                    handle.Error("the radio library did not initialize");
                    return;
                }
                ManualResetEvent disconnected = new ManualResetEvent(false);
                // Both handlers run on the radio's thread.
                radio.IncomingCall += delegate(object sender, CallEventArgs e)
                {
                    Console.WriteLine("incoming call from " + e.Call.CallerID + ", hanging up");
                    // Main has already subscribed to Changed, so PassData raises a Data event at
                    // once instead of queueing the value.
                    handle.PassData(e.Call.CallerID);
                    e.Call.HangUp();
                };
                radio.Disconnected += delegate(object sender, string callerId)
                {
                    Console.WriteLine("disconnected: " + callerId);
                    disconnected.Set();
                };
                radio.StartListeningThread();
                handle.NextStep("radio started");

                Console.WriteLine("subscriber number: " + radio.SubscriberNumber);
                Console.WriteLine(radio.IsRadioPresent ? "radio present" : "no radio");
                RILEQUIPMENTINFO info;
                Console.WriteLine("equipment serial: " + (radio.GetEquipmentInfo(out info) ? info.SerialNumber : "unknown"));
                handle.NextStep("identity read");

                // WaitOne returns false on timeout; the radio is disposed either way.
                if (!disconnected.WaitOne(WaitMilliseconds))
                {
                    Console.WriteLine("no call within " + (WaitMilliseconds / 1000) + " s");
                }
                radio.Dispose();
                handle.NextStep("radio stopped");
            });
            // Join keeps the background work thread from being cut off when Main returns.
            work.Join();
            progress.Dispose();
            return exitCode;
        }
    }
}
