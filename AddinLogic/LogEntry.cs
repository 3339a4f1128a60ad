/*
 * One log record: author, message, revision number and date.
 */
using System;

namespace Addin.Logic
{
    public class LogEntry
    {
        public string Author;
        public string Message;
        public long Revision;
        public DateTime Date;
    }
}
