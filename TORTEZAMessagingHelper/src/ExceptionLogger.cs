/*
 * Appends timestamped lines to one log file. LogError joins class, method and message (or an
 * exception's message and stack trace) with " | ", LogDebug writes its text as is, and both go
 * through Write.
 */
using System;
using System.IO;

namespace Logger
{
    /// <summary>
    /// Appends errors and debug lines to a log file.
    /// </summary>
    public class ExceptionLogger
    {
        /// <summary>
        /// Static, so writes from every logger in the process are serialized, even when they target
        /// different files.
        /// </summary>
        private static readonly object m_objLock = new object();
        private readonly string m_strLogFilePath;

        public ExceptionLogger(string p_strLogFilePath)
        {
            m_strLogFilePath = p_strLogFilePath;
        }

        public void LogError(string p_strClass, string p_strMethod, string p_strMessage)
        {
            Write(p_strClass + " | " + p_strMethod + " | " + p_strMessage);
        }

        public void LogError(string p_strClass, string p_strMethod, Exception p_objException)
        {
            LogError(p_strClass, p_strMethod, p_objException.Message + Environment.NewLine + p_objException.StackTrace);
        }

        public void LogDebug(string p_strMessage)
        {
            Write(p_strMessage);
        }

        private void Write(string p_strLine)
        {
            lock (m_objLock)
            {
                // Recreates the folder before each append, so a deleted folder doesn't make the
                // append fail; IO errors reach the caller.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_strLogFilePath)));
                File.AppendAllText(m_strLogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + p_strLine + Environment.NewLine);
            }
        }
    }
}
