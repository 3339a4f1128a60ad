/*
 * Immutable pair of an operation status and a file name, set once in the constructor and exposed
 * through read-only properties.
 */
namespace Utils
{
    public struct NotificationArgs
    {
        OperationStatus status;
        string fileName;

        public OperationStatus Status
        {
            get { return status; }
        }

        public string FileName
        {
            get { return fileName; }
        }

        public NotificationArgs(OperationStatus status, string fileName)
        {
            this.status = status;
            this.fileName = fileName;
        }
    }
}
