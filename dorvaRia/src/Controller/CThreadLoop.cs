/*
 * Runs an abstract loop() over and over on a pooled thread until Stop clears Running. TryStart
 * queues at most one such thread, and that thread holds the critical section for its whole life.
 * CDeviceThread's loop is fed by other threads through ActionQueue and RXQueue. It first drains
 * received byte arrays, waiting no longer than the time left until the next poll. Then it runs one
 * poll step: queued actions while nothing is in flight, timeouts, resends and state requests.
 */
using System;
using Crestron.SimplSharp;

namespace dorvaRia.Controller {

    public abstract class CThreadLoop {
        public readonly string Name;
        private readonly CCriticalSection sLock = new CCriticalSection();
        public CThreadLoop(string name) { Name = name; }
        public bool Running { get; private set; }
        public bool TryStart() {
            Exception ex = null;
            bool ok = false, held = false;
            try {
                // If the lock is free and no loop is queued or running, a new one is queued.
                // Running is set under the lock, so a second call before the new thread takes the
                // lock, or a call from the loop's own thread, queues no second loop. The lock is
                // released in finally, if it was taken, so the new thread can take it.
                ok = (held = sLock.TryEnter()) && !Running;
                if (ok) { Running = true; CrestronInvoke.BeginInvoke(cThread, null); }
                else return false;
            } catch (Exception e) { Utils.ErrorLogException("CThreadLoop.TryStart " + Name, ex = e); }
            finally { if (held) sLock.Leave(); }
            // Any exception is logged, then rethrown to the caller only after the lock has been
            // released.
            if (ex != null) throw ex;
            return ok;
        }
        public void Stop() { Running = false; }
        /// <summary>
        /// Takes the lock and keeps it until the loop ends, so TryStart cannot queue a second
        /// thread in the meantime.
        /// </summary>
        private void cThread(object ignore) {
            try {
                sLock.Enter();
                Utils.ErrorLogNotice("*** Started Thread " + Name + " ***"); Running = true;
                // Only Running turning false ends the loop; each pass sleeps 10 ms first, and an
                // exception from loop() is logged without stopping the thread.
                while (Running) try { CrestronEnvironment.Sleep(10); loop(); }
                    catch (Exception e) { Utils.ErrorLogException("thread " + Name, e); }
            } 
            catch (Exception e) { Utils.ErrorLogException("*** Could not enter Thread " + Name + " ***", e); }
            finally { sLock.Leave(); }
            Utils.ErrorLogNotice("*** Exiting Thread " + Name + " ***");
        }
        protected abstract void loop();
    }

    public class CDeviceThread : CThreadLoop {
        private readonly CDevice dev;
        private bool hasReportFail = false;
        public readonly CrestronQueue<Action> ActionQueue = new CrestronQueue<Action>();
        public readonly CrestronQueue<byte[]> RXQueue = new CrestronQueue<byte[]>();
        public CDeviceThread(CDevice dev) : base(string.Format("CDevice[{0}]", dev.Model.DeviceIx)) { this.dev = dev; }
        protected override void loop() {
            Action act; byte[] bytes;
            // The wait is the milliseconds until NextPoll, clamped to 0..10000: 250 ms ahead waits
            // up to 250 ms, past due does not wait, and data arriving keeps the loop going.
            while ((bytes = RXQueue.Dequeue((uint)Math.Max(0, Math.Min(10000, dev.NextPoll.Subtract(dev.Now).TotalMilliseconds)))) != null) {
                dev.CanPoll = false;
                try { dev.ReceiveRaw(bytes); }
                catch (Exception e) {
                    Utils.ErrorLogException("CDeviceThread.loop.ReceiveRaw", e);
                    // If a receive fails, nothing else is queued, actions are pending within their
                    // timeout and a last block exists, that block is resent and the rest of this
                    // pass is skipped.
                    if (RXQueue.IsEmpty && dev.Actions != null && dev.NextTimeoutActivity > dev.Now && dev.lastBlock != null) { dev.ReSend(); return; }
                }
            }
            // Once DeviceFail is reached, the error is logged once, and every pass after that only
            // sleeps 10 s.
            if (dev.DeviceFail <= dev.Now) { 
                if (!hasReportFail) { hasReportFail = true; Utils.ErrorLogError("callerio no license"); }
                CrestronEnvironment.Sleep(10000); return; 
            }
            // The poll step runs at most once per POLL_MS, because NextPoll is moved ahead before
            // any work is done.
            if (dev.NextPoll > dev.Now) return;
            dev.NextPoll = dev.Now.AddMilliseconds(Engine.POLL_MS);
            // Queued actions run only while no action set is in flight, each after a fresh
            // activity timeout; an action that sets Actions stops the draining.
            while (dev.Actions == null && ActionQueue.TryToDequeue(out act)) {
                dev.SetNextTimeoutActivity();
                try { act(); } catch (Exception e) { Utils.ErrorLogException("CDeviceThread.loop.DequeuedAction", e); }
            }
            if (dev.Actions == null) {
                // Non-short-circuit operators: returns if SyncState is set or if neither IsPolling
                // nor PollOnce is set; otherwise a one-off or periodic full state request is sent.
                if (dev.SyncState | !(dev.IsPolling | dev.PollOnce)) return;
                dev.CanPoll = false; dev.PollOnce = false;
                dev.SendGetState(true);
                return;
            }
            if (dev.NextTimeoutActivity <= dev.Now) {
                // The first maxTimeOuts timeouts go to the error log, and later ones only to the
                // console.
                if (dev.maxTimeOuts > 0) { dev.maxTimeOuts--; Utils.ErrorLogErrorFormatted("{0:HH:mm:ss.fff} *** Timeout [{1}] {2}", dev.Now, dev.Model.DeviceIx, dev.Model.Serial); }
                else CrestronConsole.PrintLine("{0:HH:mm:ss.fff} *** Timeout [{1}] {2}", dev.Now, dev.Model.DeviceIx, dev.Model.Serial);
                dev.CancelActions(true);
            }
            if (dev.NextTimeoutDevice <= dev.Now) { 
                Utils.ErrorLogWarnFormatted("{0:HH:mm:ss.fff} *** Timeout [{1}] {2}", dev.Now, dev.Model.DeviceIx, dev.Model.Serial); dev.ReSend(); return; 
            }
            if (dev.CanPoll) {
                if (dev.NextResetLed < DateTime.Now) {
                    dev.NextResetLed_set();
                    // The LED action runs in a later pass, once no actions are in flight.
                    ActionQueue.Enqueue(()=>dev.SendSetLed(CDevice.LED_OFF_OFF, 0));
                }
                dev.CanPoll = false;
                dev.SendGetState(false);
        } }
    }
}
