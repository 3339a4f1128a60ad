/*
 * Writes log lines through System.Diagnostics.Trace to a file listener created by Init. Every
 * Write method ends in WriteLineFormat, which does three things: it drops messages below the
 * minimum level, prefixes known sources, and skips a message identical to the previous one within
 * an hour. All of this state is static, shared by every caller and not locked. Before Init runs,
 * MinLevel holds its default value and no file listener is registered.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Utils.Logging
{
    /// <summary>
    /// Identity of the last written message, kept only to detect repeats.
    /// </summary>
    internal struct MessageDetails
    {
        private readonly LogSource source;
        private readonly LogCategory category;
        private readonly string message;
        private readonly DateTime time;
        public MessageDetails(LogSource source, LogCategory category, string message, DateTime time)
        {
            this.source = source;
            this.category = category;
            this.message = message;
            this.time = time;
        }

        /// <summary>
        /// Two messages count as equal when source, category and text match and their times are
        /// less than span apart.
        /// </summary>
        public bool Equals(MessageDetails details, TimeSpan span)
        {
            if (details.source != source || details.category != category || details.message != message)
            {
                return false;
            }
            return Math.Abs(details.time.Subtract(time).Ticks) < span.Ticks;
        }
    }

    public static class Logger
    {
        static TextWriterTraceListener listener;
        static LogCategory MinLevel;
        /// <summary>
        /// Holds default values until the first message. Its text is null, while a formatted
        /// message never is, so the first message is never treated as a repeat.
        /// </summary>
        static MessageDetails lastMessageDetails;

        public static void Init(string fileName, LogCategory minLevel)
        {
            // AutoFlush makes each line reach the file without an explicit flush.
            Trace.AutoFlush = true;
            if (listener != null)
            {
                // Removing the previous listener stops lines going to two files after a second
                // Init; closing it releases its file.
                Trace.Listeners.Remove(listener);
                listener.Close();
            }
            listener = new TextWriterTraceListener(fileName);
            Trace.Listeners.Add(listener);
            FileName = fileName;
            MinLevel = minLevel;
        }

        public static void Deinit()
        {
            // Only flushes; the listener stays registered and its file open.
            Trace.Flush();
        }

        static public string FileName { get; private set; }

        public static void WriteException(LogSource source, Exception exception)
        {
            WriteException(LogCategory.Error, source, exception);
        }

        public static void WriteException(LogCategory category, LogSource source, Exception exception)
        {
            WriteLineFormat(source, category, "Exception: {0}", exception);
        }

        public static void WriteDebug(LogSource source, string message)
        {
            WriteLine(source, LogCategory.Debug, message);
        }

        public static void WriteDebugFormat(LogSource source, string format, params object[] args)
        {
            WriteLineFormat(source, LogCategory.Debug, format, args);
        }

        public static void WriteInfoFormat(LogSource source, string format, params object[] args)
        {
            WriteLineFormat(source, LogCategory.Info, format, args);
        }

        public static void WriteInfo(LogSource source, string message)
        {
            WriteLine(source, LogCategory.Info, message);
        }

        public static void WriteWarningFormat(LogSource source, string format, params object[] args)
        {
            WriteLineFormat(source, LogCategory.Warning, format, args);
        }

        public static void WriteWarning(LogSource source, string message)
        {
            WriteLine(source, LogCategory.Warning, message);
        }

        public static void WriteErrorFormat(LogSource source, string format, params object[] args)
        {
            WriteLineFormat(source, LogCategory.Error, format, args);
        }

        public static void WriteError(LogSource source, string message)
        {
            WriteLine(source, LogCategory.Error, message);
        }

        public static void WriteLineFormat(LogSource source, LogCategory category, string format, params object[] args)
        {
            // The level test uses LogCategory's numeric order.
            if (category < MinLevel)
            {
                return;
            }
            // Formatting uses the invariant culture, and the source prefix is added only for
            // sources other than Unknown.
            string message = string.Format(CultureInfo.InvariantCulture, format, args);
            if (source != LogSource.Unknown)
            {
                message = String.Format("{0}: {1}", source, message);
            }
            var details = new MessageDetails(source, category, message, DateTime.Now);
            // A message repeated within one hour is dropped. For example, the same error logged
            // twice thirty minutes apart appears once. The compared text already includes the
            // source prefix.
            TimeSpan span = new TimeSpan(1, 0, 0);
            if (details.Equals(lastMessageDetails, span)) return;

            lastMessageDetails = details;
            // "\line " tokens, such as those from RtfHelper.FormatPath, become real line breaks in
            // the file.
            message = message.Replace(@"\line ", "\r\n");
            // The category name goes to Trace as its category, which the listener writes before
            // the message.
            Trace.WriteLine(String.Format("[{0}]: {1}", DateTime.Now, message), category.ToString());
        }

        public static void WriteLine(LogSource source, LogCategory category, string message)
        {
            // The message is passed as an argument, not as the format, so braces in it are not
            // interpreted.
            WriteLineFormat(source, category, "{0}", message);
        }
    }
}
