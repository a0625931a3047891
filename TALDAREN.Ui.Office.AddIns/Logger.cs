/*
 * Maps four levels onto Trace: errors, information and warnings use the matching Trace methods,
 * and debug text uses a plain WriteLine.
 */
using System;
using System.Diagnostics;

namespace TALDARENOfficeBridgeLibrary.AddInLogger
{
    /// <summary>
    /// The add-in's log, written through System.Diagnostics.Trace so the host decides where it goes.
    /// </summary>
    public static class Logger
    {
        public static void Error(Exception exception)
        {
            // Formatting through "{0}" logs the exception's full ToString text, stack trace
            // included.
            Trace.TraceError("{0}", exception);
        }

        public static void Error(string message, Exception exception)
        {
            Trace.TraceError("{0} {1}", message, exception);
        }

        public static void Info(string message)
        {
            // Passing the message as an argument rather than as the format keeps any braces in it
            // from being read as placeholders.
            Trace.TraceInformation("{0}", message);
        }

        public static void Warn(string message)
        {
            Trace.TraceWarning("{0}", message);
        }

        public static void InfoFormat(string format, params object[] args)
        {
            Trace.TraceInformation(format, args);
        }

        public static void DebugFormat(string format, params object[] args)
        {
            // Formats before writing, so a format whose placeholders outnumber args throws
            // FormatException here.
            Trace.WriteLine(string.Format(format, args));
        }
    } // class Logger
} // namespace TALDARENOfficeBridgeLibrary.AddInLogger
