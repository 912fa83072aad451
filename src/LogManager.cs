using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Config;
using log4net.Core;
using log4net.Util;

namespace Valnenix.Logging
{
    /// <summary>
    /// Wraps log4net so every logger carries the TYPE and METHOD properties that Logger adds.
    /// </summary>
    public static class LogManager
    {
        private static bool configXMLRead = false;

        /// <summary>
        /// Hooking ProcessExit lets log4net shut down, and so flush its appenders, without each
        /// application calling ShutDown.
        /// </summary>
        static LogManager()
        {
            System.AppDomain.CurrentDomain.ProcessExit += new System.EventHandler(CurrentDomain_ProcessExit);
        }

        private static void CurrentDomain_ProcessExit(object sender, System.EventArgs e)
        {
            ShutDown();
        }

        #region ShutDown

        /// <summary>
        /// Shuts log4net down only if XmlConfigurator ran here; when log4net was configured in
        /// code, its shutdown stays with that code.
        /// </summary>
        public static void ShutDown()
        {
            if (configXMLRead) { log4net.LogManager.Shutdown(); }
        }

        #endregion ShutDown

        #region Get Logger

        /// <summary>
        /// Returns the <see cref="ILog" />
        /// for the specified type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        /// <remarks>
        ///     <para>
        /// The <paramref name="type" />'s namespace and type name are <see cref="FormatTypeName" /> to get the name of the <see cref="ILog" />.
        ///     </para>
        /// </remarks>
        public static ILog GetLogger(System.Type type)
        {
            //if log4net is configured in code no need for XMLConfigurator caller create log first. If its configured in XML and if we call XMLConfigurator.Configure that closes all log appenders like message center.
            TurnOnXmlConfig();
            // The log4net repository is chosen by the assembly that called GetLogger, and the
            // logger name is the formatted type name.
            return new Valnenix.Logging.Logger(LoggerManager.GetLogger(System.Reflection.Assembly.GetCallingAssembly(), FormatTypeName(type)), type);
        }

        /// <summary>
        /// Does not run XmlConfigurator, so an existing log4net logger can be wrapped without
        /// changing its configuration. A null innerLogger throws NullReferenceException.
        /// </summary>
        public static ILog GetLogger(log4net.ILog innerLogger, System.Type type)
        {
            return new Valnenix.Logging.Logger(innerLogger.Logger, type);
        }

        /// <summary>
        /// Returns the <see cref="ILog" />  for the specified type. namespace + type.
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public static ILog GetLogger(string typeName)
        {
            //if log4net is configured in code no need for XMLConfigurator caller create log first. If its configured in XML and if we call XMLConfigurator.Configure that closes all log appenders like message center.
            TurnOnXmlConfig();
            // typeName is used unchanged as both the log4net logger name and the TYPE property.
            return new Valnenix.Logging.Logger(LoggerManager.GetLogger(System.Reflection.Assembly.GetCallingAssembly(), typeName), typeName);
        }

        /// <summary>
        /// Configure runs once per process because the flag is set only after it returns; if it
        /// throws, the next GetLogger tries again.
        /// </summary>
        private static void TurnOnXmlConfig()
        {
            if (!configXMLRead)
            {
                //if log4net is configured in code no need for XMLConfigurator caller create log first. If its configured in XML and if we call XMLConfigurator.Configure that closes all log appenders like message center.
                XmlConfigurator.Configure();
                configXMLRead = true;
            }
        }

        /// <summary>
        /// Namespace + ClassName formatted, this denormalizestion is useful in log4net as in reporting and analysis its more user firendly.
        /// </summary>
        internal static string FormatTypeName(System.Type t)
        {
            if (t == null)
                throw new System.ArgumentNullException(nameof(t), "Cannot create a logger based on the input type, because the Type is null.");

            // Types in the global namespace have no Namespace, so only the name is returned. For
            // example, List<int> gives "System.Collections.Generic.List[Int32]".
            return string.IsNullOrWhiteSpace(t.Namespace)
                ? t.NameFormatted()
                : string.Format("{0}.{1}", t.Namespace, t.NameFormatted());
        }

        #endregion Get Logger

        #region Get CallingMethod

        /// <summary>
        /// Returns calling method info.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MethodBase GetCallingMethod(int skipFrame = 2)
        {
            // With skipFrame 2, frame 0 is this method and frame 1 is the Logger method that
            // called it, so frame 2 is the user's code. NoInlining here and on Logger keeps those
            // frames present. Add one to skipFrame for each extra wrapper layer.
            var stackFrame = new StackFrame(skipFrame);

            //if frame was not resolved: if someone confuses the amount of calls(frames) fall back to default:
            if (stackFrame == null)
            {
                stackFrame = new StackFrame(1);
                if (stackFrame == null)
                {
                    log4net.Util.LogLog.Error(typeof(LogManager), "Unable to get calling method name. StackTrace().GetFrame(1) is null.");
                    return null;
                }
            }

            //get prooper method.
            var method = stackFrame.GetMethod();
            // A skip count past the stack depth ends here. Returning null makes Logger leave out
            // the METHOD property, and LogLog writes only to log4net's internal debug output, not
            // to appenders.
            if (method == null)
            {
                log4net.Util.LogLog.Error(typeof(LogManager), "Unable to get calling method name. StackFrame().GetMethod() is null.");
                return null;
            }

            return method;
        }

        #endregion Get CallingMethod
    }
}
