/*
 * Summarises an operation: error and change flags, the list of operation log entries, and the
 * execution path.
 */
using System.Collections.Generic;
using Utils;

namespace Addin.Logic
{
    public struct StatusReport
    {
        public bool HasErrors;
        public bool HasChanges;
        /// <summary>
        /// A default StatusReport leaves this list null.
        /// </summary>
        public List<OperationLogEntry> OperationLog;

        public string ExecutionPath;

        public StatusReport(bool hasErrors, bool hasChanges, List<OperationLogEntry> operationLog, string executionPath)
        {
            HasErrors = hasErrors;
            HasChanges = hasChanges;
            OperationLog = operationLog;
            ExecutionPath = executionPath;
        }
    }
}
