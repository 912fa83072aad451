/*
 * Declares the logging contract that Logger implements for seven levels, from Verbose up to Fatal.
 * Each level has an enabled check, a method taking an optional message, exception and calling
 * method, and a method that takes a format string with arguments. LogProperties holds the keys
 * used for extra data attached to each logging event.
 */
using System;
using System.Reflection;

namespace Valnenix.Logging
{
    public interface ILog
    {
        bool IsVerboseEnabled { get; }

        /// <summary>
        /// When callingMethod is null, Logger looks up the caller itself, so callers rarely need to
        /// pass it.
        /// </summary>
        void Verbose(object message = null, Exception ex = null, MethodBase callingMethod = null);

        void VerboseFormat(string format, params object[] args);

        bool IsTraceEnabled { get; }

        void Trace(object message = null, Exception ex = null, MethodBase callingMethod = null);

        void TraceFormat(string format, params object[] args);

        bool IsDebugEnabled { get; }

        void Debug(object message = null, Exception ex = null, MethodBase callingMethod = null);

        void DebugFormat(string format, params object[] args);

        bool IsWarnEnabled { get; }

        void Warn(object message = null, Exception ex = null, MethodBase callingMethod = null);

        void WarnFormat(string format, params object[] args);

        bool IsInfoEnabled { get; }

        void Info(object message = null, Exception ex = null, MethodBase callingMethod = null);

        void InfoFormat(string format, params object[] args);

        bool IsErrorEnabled { get; }

        void Error(object message = null, Exception ex = null, MethodBase callingMethod = null);

        void ErrorFormat(string format, params object[] args);

        bool IsFatalEnabled { get; }

        void Fatal(object message = null, Exception ex = null, MethodBase callingMethod = null);

        void FatalFormat(string format, params object[] args);
    }

    /// <summary>
    /// Logger sets TYPE on every event it writes, but sets METHOD only when a calling method is
    /// known.
    /// </summary>
    public static class LogProperties
    {
        public const string TYPE = "type";
        public const string METHOD = "method";
        public const string CategoryID = "CategoryID";//int
        public const string EventID = "EventID";//int
        public const string CorrelationId = "CorrelationId";
    }
}
