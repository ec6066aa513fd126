/*
 * Writes verbose "Start" and "End" log lines around a method when the constructor runs at method
 * entry and Dispose at exit, as a using block does. The method name is read from the caller's
 * stack frame, so the constructor must be called directly from the traced method.
 */
using System;


namespace CALBETEC.Mercury.Common
{
    public class LogThisMethodScope : IDisposable
    {
        #region members
        bool m_verboseEnabled = false;
        string m_methodName;
        #endregion

        public LogThisMethodScope(Log log)
        {
            m_log = log;

            // Only do this for verbose log mode.
            if (log.IsLogLevelEnabledFor(LogLevel.Verbose))
            {
                // Dispose writes "End" only when "Start" was written.
                m_verboseEnabled = true;

                // Build method name
                System.Diagnostics.StackFrame stack = new System.Diagnostics.StackFrame(1);
                System.Reflection.MethodBase current_method = stack.GetMethod();
                // A method Save on class Orders gives "Orders_Save".
                m_methodName = String.Format("{0}_{1}", current_method.DeclaringType.Name, current_method.Name);

                m_log.Write(LogLevel.Verbose, "Start " + m_methodName);
            }
        }

        #region Log object
        private Log m_log;
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (m_verboseEnabled)
                m_log.Write(LogLevel.Verbose, "End " + m_methodName);
        }

        #endregion
    }
}
