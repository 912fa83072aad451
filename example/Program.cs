/*
 * Gets a logger for Program, then writes an info line, a formatted debug line, a verbose line and
 * an error carrying a caught exception, one call of each kind.
 */
using System;
using Valnenix.Logging;

namespace Valnenix.Logging.Example
{
    public static class Program
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Program));

        public static void Main()
        {
            Log.Info("Example started.");
            Log.DebugFormat("{0} orders, {1:N2} in all.", 3, 1234.5);
            Log.Verbose("Not written: the root level in App.config is DEBUG.");
            try
            {
                throw new InvalidOperationException("Order 42 could not be saved.");
            }
            catch (InvalidOperationException ex)
            {
                // The exception goes in as the second argument, so the event carries the exception
                // object itself.
                Log.Error("Saving failed.", ex);
            }
        }
    }
}
