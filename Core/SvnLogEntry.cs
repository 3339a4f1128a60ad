/*
 * Holds one log record as plain fields: author, message, revision and date.
 */
using System;

namespace Core
{
    public class SvnLogEntry
    {
        public string Author;
        public string Message;
        public long Revision;
        public DateTime Date;
    }
}
