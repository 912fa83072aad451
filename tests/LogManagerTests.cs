/*
 * Tests the Valnenix.Logging LogManager and its ILog loggers against log4net. Each test first
 * calls Configure to reset the test assembly's log4net repository, attach an appender (mostly a
 * MemoryAppender) and set the root level. It then gets a logger through LogManager and logs.
 * Finally it inspects the captured events: logger name, level, rendered message, exception, and
 * the TYPE and METHOD properties named in LogProperties. The Levels table lets the level tests
 * loop over all seven levels and compare the results in table order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

/// <summary>
/// Declared outside any namespace so the GetLogger theory can check that such a type is named by
/// its bare name.
/// </summary>
public class NoNamespaceType { }

namespace Valnenix.Logging.Tests
{
    public class LogManagerTests
    {
        /// <summary>
        /// Rows run from lowest to highest severity. Each row binds one level to its
        /// message-and-exception call, its format call and its IsXEnabled check, so a loop over the
        /// rows makes one call per level in a known order.
        /// </summary>
        private static readonly (Level Level, Action<ILog, object, Exception> Log, Action<ILog, string, object[]> LogFormat, Func<ILog, bool> IsEnabled)[] Levels =
        {
            (Level.Verbose, (l, m, ex) => l.Verbose(m, ex), (l, f, a) => l.VerboseFormat(f, a), l => l.IsVerboseEnabled),
            (Level.Trace, (l, m, ex) => l.Trace(m, ex), (l, f, a) => l.TraceFormat(f, a), l => l.IsTraceEnabled),
            (Level.Debug, (l, m, ex) => l.Debug(m, ex), (l, f, a) => l.DebugFormat(f, a), l => l.IsDebugEnabled),
            (Level.Info, (l, m, ex) => l.Info(m, ex), (l, f, a) => l.InfoFormat(f, a), l => l.IsInfoEnabled),
            (Level.Warn, (l, m, ex) => l.Warn(m, ex), (l, f, a) => l.WarnFormat(f, a), l => l.IsWarnEnabled),
            (Level.Error, (l, m, ex) => l.Error(m, ex), (l, f, a) => l.ErrorFormat(f, a), l => l.IsErrorEnabled),
            (Level.Fatal, (l, m, ex) => l.Fatal(m, ex), (l, f, a) => l.FatalFormat(f, a), l => l.IsFatalEnabled),
        };

        /// <summary>
        /// Configures log4net in code, as an application without a log4net section in its config file does, before it gets a logger.
        /// </summary>
        private static T Configure<T>(T appender, Level level) where T : IAppender
        {
            // The events of loggers from LogManager arrive in this repository, which every
            // assertion on the appender relies on.
            var repository = (Hierarchy)log4net.LogManager.GetRepository(typeof(LogManagerTests).Assembly);
            // Removes the appenders and level left by an earlier test, so each test's appender
            // holds only that test's events.
            repository.ResetConfiguration();
            BasicConfigurator.Configure(repository, appender);
            // Level.All lets every level through. Level.Info, for example, drops Verbose, Trace
            // and Debug.
            repository.Root.Level = level;
            return appender;
        }

        [Theory]
        [InlineData(typeof(LogManagerTests), "Valnenix.Logging.Tests.LogManagerTests")]
        [InlineData(typeof(List<int>), "System.Collections.Generic.List[Int32]")]
        [InlineData(typeof(NoNamespaceType), "NoNamespaceType")]
        public void GetLoggerForTypeNamesLoggerAndTypeProperty(Type type, string expected)
        {
            var appender = Configure(new MemoryAppender(), Level.All);

            LogManager.GetLogger(type).Info("message");

            var loggingEvent = appender.GetEvents().Single();
            Assert.Equal(expected, loggingEvent.LoggerName);
            Assert.Equal(expected, loggingEvent.Properties[LogProperties.TYPE]);
        }

        [Fact]
        public void GetLoggerForNullTypeThrows()
        {
            // A null type fails at once instead of giving a logger with no name.
            Assert.Throws<ArgumentNullException>(() => LogManager.GetLogger((Type)null));
        }

        [Fact]
        public void GetLoggerByNameUsesTheNameAsItIs()
        {
            var appender = Configure(new MemoryAppender(), Level.All);

            LogManager.GetLogger("Some.Area").Info("message");

            var loggingEvent = appender.GetEvents().Single();
            Assert.Equal("Some.Area", loggingEvent.LoggerName);
            Assert.Equal("Some.Area", loggingEvent.Properties[LogProperties.TYPE]);
        }

        [Fact]
        public void GetLoggerWrapsALog4netLogger()
        {
            var appender = Configure(new MemoryAppender(), Level.All);
            // Taken from the same repository, so the wrapper's events still reach the appender.
            var innerLogger = log4net.LogManager.GetLogger(typeof(LogManagerTests).Assembly, "Inner.Area");

            LogManager.GetLogger(innerLogger, typeof(LogManagerTests)).Info("message");

            var loggingEvent = appender.GetEvents().Single();
            // The logger name comes from the wrapped log4net logger, while the TYPE property comes
            // from the type passed beside it.
            Assert.Equal("Inner.Area", loggingEvent.LoggerName);
            Assert.Equal("Valnenix.Logging.Tests.LogManagerTests", loggingEvent.Properties[LogProperties.TYPE]);
        }

        [Fact]
        public void EachLevelWritesItsMessageAndException()
        {
            var appender = Configure(new MemoryAppender(), Level.All);
            var log = LogManager.GetLogger(typeof(LogManagerTests));
            var ex = new InvalidOperationException();

            foreach (var level in Levels)
                level.Log(log, level.Level.Name, ex);

            var events = appender.GetEvents();
            // Sequence equality also checks count and order: exactly one event per level, in
            // Levels order.
            Assert.Equal(Levels.Select(l => l.Level), events.Select(e => e.Level));
            Assert.Equal(Levels.Select(l => l.Level.Name), events.Select(e => e.RenderedMessage));
            Assert.All(events, e => Assert.Same(ex, e.ExceptionObject));
        }

        [Fact]
        public void LevelsBelowTheConfiguredLevelAreNotWritten()
        {
            var appender = Configure(new MemoryAppender(), Level.Info);
            var log = LogManager.GetLogger(typeof(LogManagerTests));

            foreach (var level in Levels)
                level.Log(log, level.Level.Name, null);

            Assert.Equal(new[] { Level.Info, Level.Warn, Level.Error, Level.Fatal }, appender.GetEvents().Select(e => e.Level));
            // The IsXEnabled checks agree with what was written: false for Verbose, Trace and
            // Debug, true from Info up.
            Assert.Equal(new[] { false, false, false, true, true, true, true }, Levels.Select(l => l.IsEnabled(log)));
        }

        [Fact]
        public void FormattedMessagesUseTheInvariantCulture()
        {
            var appender = Configure(new MemoryAppender(), Level.All);
            var log = LogManager.GetLogger(typeof(LogManagerTests));
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE, N2 would render 1234.5 as "1.234,50". The expected "1,234.50" therefore
            // shows that the format calls ignore the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                foreach (var level in Levels)
                    level.LogFormat(log, "{0:N2}", new object[] { 1234.5 });
            }
            finally
            {
                // Restored in finally so a failed call cannot leave de-DE for later tests.
                CultureInfo.CurrentCulture = culture;
            }

            var events = appender.GetEvents();
            Assert.Equal(Levels.Select(l => l.Level), events.Select(e => e.Level));
            Assert.All(events, e => Assert.Equal("1,234.50", e.RenderedMessage));
        }

        [Fact]
        public void EventsCarryCallingMethod()
        {
            var appender = Configure(new MemoryAppender(), Level.All);
            var log = LogManager.GetLogger(typeof(LogManagerTests));

            log.Info("message");
            log.InfoFormat("{0}", "message");
            // A very short logger name, used to check the padding below.
            LogManager.GetLogger("Short").Info("message");

            const string expected = nameof(EventsCarryCallingMethod) + "()";
            var events = appender.GetEvents();
            // METHOD holds the method name with "()" and may carry trailing spaces, so those are
            // trimmed before comparing.
            Assert.All(events, e => Assert.Equal(expected, ((string)e.Properties[LogProperties.METHOD]).TrimEnd()));
            // TYPE plus METHOD has one length for both names. "Short" is 5 characters and the
            // class name is 38, so METHOD is padded 33 spaces more after "Short".
            Assert.Single(events.Select(e => ((string)e.Properties[LogProperties.TYPE] + " " + e.Properties[LogProperties.METHOD]).Length).Distinct());
            Assert.Equal(expected, CallingMethodName());
        }

        /// <summary>
        /// Without this, inlining could remove this frame, and GetCallingMethod would no longer
        /// find the test one level up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CallingMethodName()
        {
            return LogManager.GetCallingMethod().GetMethodName();
        }

        [Fact]
        public void MethodIsTheOneGivenAndUnpaddedAfterLongNames()
        {
            var appender = Configure(new MemoryAppender(), Level.All);
            var given = typeof(LogManagerTests).GetMethod(nameof(CallingMethodName), BindingFlags.NonPublic | BindingFlags.Static);

            // The third argument supplies the method instead of taking it from the stack. The
            // exact match below also shows that no padding follows a 70-character name.
            LogManager.GetLogger(new string('N', 70)).Info("message", null, given);

            Assert.Equal("CallingMethodName()", appender.GetEvents().Single().Properties[LogProperties.METHOD]);
        }

        [Fact]
        public void ShutDownFlushesBufferedAppenders()
        {
            var memory = new MemoryAppender();
            // Holds events until ten arrive or a flush happens. ActivateOptions must run before
            // the appender is used.
            var buffer = new BufferingForwardingAppender { BufferSize = 10 };
            buffer.AddAppender(memory);
            buffer.ActivateOptions();
            Configure(buffer, Level.All);

            LogManager.GetLogger(typeof(LogManagerTests)).Info("message");
            Assert.Empty(memory.GetEvents());

            // ShutDown flushes the buffer, passing the single held event on to the memory
            // appender.
            LogManager.ShutDown();

            Assert.Single(memory.GetEvents());
        }
    }
}
