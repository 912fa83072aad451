using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net.Core;
using log4net.Util;

namespace Valnenix.Logging
{
    /// <summary>
    /// Adapts a log4net ILogger to ILog, adding TYPE and METHOD properties to every event it
    /// writes.
    /// </summary>
    public class Logger : ILog
    {
        #region Private Fields

        private static readonly Type ThisDeclaringType = typeof(Logger);
        private readonly string _typeName;

        #endregion Private Fields

        #region Public Instance Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Logger" /> class
        /// with the specified type and a repository specific <see cref="ILogger" />.  ( <paramref name="type" /> namespace + <paramref name="type" /> name )
        /// </summary>
        /// <param name="innerLogger"> A repository specific <see cref="ILogger" />. </param>
        /// <param name="type"></param>
        public Logger(log4net.Core.ILogger innerLogger, Type type)
            : this(innerLogger, LogManager.FormatTypeName(type))
        { }

        /// <summary>
        /// Levels are resolved once, through the repository's level map, so a level redefined in
        /// configuration is honoured. Later changes to the map are not seen by this instance.
        /// </summary>
        public Logger(log4net.Core.ILogger innerLogger, string typeName)
        {
            _logger = innerLogger;
            _typeName = typeName;

            var levelMap = _logger.Repository.LevelMap;
            m_levelVerbose = levelMap.LookupWithDefault(Level.Verbose);
            m_levelTrace = levelMap.LookupWithDefault(Level.Trace);
            m_levelDebug = levelMap.LookupWithDefault(Level.Debug);
            m_levelInfo = levelMap.LookupWithDefault(Level.Info);
            m_levelWarn = levelMap.LookupWithDefault(Level.Warn);
            m_levelError = levelMap.LookupWithDefault(Level.Error);
            m_levelFatal = levelMap.LookupWithDefault(Level.Fatal);
        }

        #endregion Public Instance Constructors

        #region Protected Fields

        /// <summary>
        /// Provides access to the context Level for this logger without looking up the Logger first.
        /// </summary>
        /// <summary>
        /// Verbose as Level.Verbose is often the lowest defined logging level for an application.
        /// </summary>
        protected readonly Level m_levelVerbose;

        /// <summary>
        /// Provides access to the context Level for this logger without looking up the Logger first.
        /// </summary>
        /// <summary>
        /// Trace
        /// </summary>
        protected readonly Level m_levelTrace;

        /// <summary>
        /// Provides access to the context Level for this logger without looking up the Logger first.
        /// </summary>
        /// <summary>
        /// Debug
        /// </summary>
        protected readonly Level m_levelDebug;

        /// <summary>
        /// Provides access to the context Level for this logger without looking up the Logger first.
        /// </summary>
        /// <summary>
        /// Info
        /// </summary>
        protected readonly Level m_levelInfo;

        /// <summary>
        /// Provides access to the context Level for this logger without looking up the Logger first.
        /// </summary>
        /// <summary>
        /// Warn
        /// </summary>
        protected readonly Level m_levelWarn;

        /// <summary>
        /// Provides access to the context Level for this logger without looking up the Logger first.
        /// </summary>
        /// <summary>
        /// Error
        /// </summary>
        protected readonly Level m_levelError;

        /// <summary>
        /// Provides access to the context Level for this logger without looking up the Logger first.
        /// </summary>
        /// <summary>
        /// Fatal
        /// </summary>
        protected readonly Level m_levelFatal;

        #endregion Protected Fields

        /// <summary>
        /// LoggerName is the log4net logger name, while TypeName is what goes into the TYPE
        /// property; the two can differ when the logger is wrapped through GetLogger(log4net.ILog,
        /// Type).
        /// </summary>
        public string LoggerName { get { return InnerLogger.Name; } }
        public string TypeName { get { return _typeName; } }
        internal log4net.Core.ILogger InnerLogger { get { return _logger; } }

        #region Verbose

        /// <summary>
        /// The enabled check runs first, so no stack walk or event is created for a disabled level.
        /// NoInlining keeps this frame present, so GetCallingMethod's default skip of 2 reaches the
        /// caller. The other levels follow the same pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Verbose(object message, Exception ex, MethodBase callingMethod = null)
        {
            if (IsVerboseEnabled)
                Write(m_levelVerbose, message, ex, callingMethod ?? LogManager.GetCallingMethod());
        }

        /// <summary>
        /// The caller is resolved here, because going through Verbose would add a frame and report
        /// this method instead. Invariant culture keeps numbers and dates independent of the
        /// thread's culture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VerboseFormat(string format, params object[] args)
        {
            if (IsVerboseEnabled)
                Verbose(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod());
        }

        #endregion Verbose

        #region Trace

        /// <summary>
        /// Same shape as Verbose, using the Trace level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Trace(object message, Exception ex, MethodBase callingMethod = null)
        {
            if (IsTraceEnabled)
                Write(m_levelTrace, message, ex, callingMethod ?? LogManager.GetCallingMethod());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TraceFormat(string format, params object[] args)
        {
            if (IsTraceEnabled)
                Trace(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod());
        }

        #endregion Trace

        #region Debug

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Debug(object message, Exception ex, MethodBase callingMethod = null)
        {
            if (IsDebugEnabled)
                Write(m_levelDebug, message, ex, callingMethod ?? LogManager.GetCallingMethod());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DebugFormat(string format, params object[] args)
        {
            if (IsDebugEnabled)
                Debug(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod());
        }

        #endregion Debug

        #region Info

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Info(object message, Exception ex, MethodBase callingMethod = null)
        {
            if (IsInfoEnabled)
                Write(m_levelInfo, message, ex, callingMethod ?? LogManager.GetCallingMethod());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InfoFormat(string format, params object[] args)
        {
            if (IsInfoEnabled)
                Info(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod());
        }

        #endregion Info

        #region Warn

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Warn(object message, Exception ex, MethodBase callingMethod = null)
        {
            if (IsWarnEnabled)
                Write(m_levelWarn, message, ex, callingMethod ?? LogManager.GetCallingMethod());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WarnFormat(string format, params object[] args)
        {
            if (IsWarnEnabled)
                Warn(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod());
        }

        #endregion Warn

        #region Error

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(object message, Exception ex, MethodBase callingMethod = null)
        {
            if (IsErrorEnabled)
                Write(m_levelError, message, ex, callingMethod ?? LogManager.GetCallingMethod());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ErrorFormat(string format, params object[] args)
        {
            if (IsErrorEnabled)
                Error(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod());
        }

        #endregion Error

        #region Fatal

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Fatal(object message, Exception ex, MethodBase callingMethod = null)
        {
            if (IsFatalEnabled)
                Write(m_levelFatal, message, ex, callingMethod ?? LogManager.GetCallingMethod());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FatalFormat(string format, params object[] args)
        {
            if (IsFatalEnabled)
                Fatal(new SystemStringFormat(
                       CultureInfo.InvariantCulture,
                       format,
                       args), null, LogManager.GetCallingMethod());
        }

        #endregion Fatal

        private readonly ILogger _logger;

        /// <summary>
        /// Properties must be added before Log is called, because appenders read them while the
        /// event is dispatched.
        /// </summary>
        protected virtual void Write(Level level, object message, Exception ex, MethodBase callingMethod)
        {
            var loggingEvent = CreateLoggingEvent(level, message, ex);

            AddMethodProperties(loggingEvent, TypeName, callingMethod);
            InnerLogger.Log(loggingEvent);
        }

        protected virtual void AddMethodProperties(LoggingEvent loggingEvent, string typeName, MethodBase callingMethod)
        {
            // TYPE is always set. METHOD is set only when a calling method was resolved, so
            // layouts must allow it to be missing.
            loggingEvent.Properties[LogProperties.TYPE] = this.TypeName;

            if (callingMethod != null)
                loggingEvent.Properties[LogProperties.METHOD] = AlignUnifiedColumns(this.TypeName, callingMethod.GetMethodName());
        }

        /// <summary>
        /// Creates a new logging event for the logger.
        /// </summary>
        /// <param name="level">The level of the logging event.</param>
        /// <param name="message">The message associated with the message.</param>
        /// <param name="ex"></param>
        protected LoggingEvent CreateLoggingEvent(Level level, object message, Exception ex)
        {
            // log4net treats this type as the stack boundary when computing location info, so
            // frames inside Logger are not reported as the source.
            return new LoggingEvent(ThisDeclaringType, InnerLogger.Repository, InnerLogger.Name, level, message, ex);
        }

        #region Is Enabled For

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="Level.Verbose" />
        /// level.
        /// </summary>
        public virtual bool IsVerboseEnabled { get { return InnerLogger.IsEnabledFor(m_levelVerbose); } }

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="Level.Trace" />
        /// level.
        /// </summary>
        public virtual bool IsTraceEnabled { get { return InnerLogger.IsEnabledFor(m_levelTrace); } }

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="Level.Debug" />
        /// level.
        /// </summary>
        public virtual bool IsDebugEnabled { get { return InnerLogger.IsEnabledFor(m_levelDebug); } }

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="Level.Info" />
        /// level.
        /// </summary>
        public virtual bool IsInfoEnabled { get { return InnerLogger.IsEnabledFor(m_levelInfo); } }

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="Level.Warn" />
        /// level.
        /// </summary>
        public virtual bool IsWarnEnabled { get { return InnerLogger.IsEnabledFor(m_levelWarn); } }

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="Level.Error" />
        /// level.
        /// </summary>
        public virtual bool IsErrorEnabled { get { return InnerLogger.IsEnabledFor(m_levelError); } }

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="Level.Fatal" />
        /// level.
        /// </summary>
        public virtual bool IsFatalEnabled { get { return InnerLogger.IsEnabledFor(m_levelFatal); } }

        #endregion Is Enabled For

        /// <summary>
        /// Returns right column with correct padding so left column and right ends, combined with 1 space in the middle, ends at the same position as others when looked in file and wrap is out.
        /// </summary>
        /// <returns>Takes the lenght of left column and uses that to form right column so the combination of these ends up to 70 characters.</returns>
        protected string AlignUnifiedColumns(string leftColumn, string rightColumn)
        {
            // return the right column with computed extra indent
            // indent is calculated using target 70 - left column count.
            if (leftColumn.Length + rightColumn.Length + 1 < 70)
                return rightColumn.PadRight(70 - leftColumn.Length, ' ');
            else return rightColumn;
        }
    }
}
