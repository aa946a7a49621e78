/*
 * Provides one process-wide pause gate. Hold closes a manual-reset event so WaitInterrupter
 * blocks, and Continue opens it again. An abort flag turns all three into no-ops until SetContinue
 * clears it. The gate starts open.
 */
using System.Threading;

namespace SolneNo.UpdateCheck.UpdateControl
{
    class Interrupter
    {
        private static readonly int m_indexHold = 0;
        private static Interrupter m_this = new Interrupter();
        private bool m_abort = false;
        ManualResetEvent[] m_interruptEvent = new ManualResetEvent[1];  

        private Interrupter()
        {
            m_interruptEvent[m_indexHold] = new ManualResetEvent(true);
            m_interruptEvent[m_indexHold].Set();
        }

        public static void Hold()
        {
            if (IsAbort())
            {
                return;
            }

            m_this.m_interruptEvent[m_indexHold].Reset();
        }

        public static void Continue()
        {
            if (IsAbort())
            {
                return;
            }
            m_this.m_interruptEvent[m_indexHold].Set();
        }

        public static void SetContinue()
        {
            m_this.m_abort = false;
        }

        public static void WaitInterrupter()
        {
            if (IsAbort())
            {
                return;
            }

            WaitHandle.WaitAny(m_this.m_interruptEvent);
        }

        public static void SetAbort()
        {
            // Opens the gate before setting the flag, because Continue does nothing once aborted;
            // this releases any waiting threads.
            Continue();
            m_this.m_abort = true;
        }

        public static bool IsAbort()
        {
            return m_this.m_abort;
        }

        public static bool IsRunConditionOK()
        {
            // Reads the shared update step; only the Abort step reports false.
            if (UpdateCheckPage.CurrentUpdateStep == UpdateCheckPage.UpdateStepEnum.Abort)
            {
                return false;
            }

            return true;
        }

        public static bool IsAbortedRun_WithEvent()
        {
            return false;
        }
    }
}
