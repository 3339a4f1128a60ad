/*
 * Mutable pair of a status and a path; the constructor stores its fileName argument in Path.
 */
namespace Utils
{
    public struct OperationLogEntry
    {
        public OperationStatus Status;
        public string Path;

        public OperationLogEntry(OperationStatus status, string fileName)
        {
            Status = status;
            Path = fileName;
        }
    }
}
