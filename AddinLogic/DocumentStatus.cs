/*
 * Combines a document's needs-lock flag and in-memory modification flag with a disk status taken
 * from DiskStatusEnum.
 */
namespace Addin.Logic
{
	public struct DocumentStatus
	{
		public enum DiskStatusEnum
		{
			Unknown,
			Unversioned,
			Normal,
			PropertiesModified, 
			Modified,
			Locked,
			Conflicted,
			NeedsCleanup,
			NoDocument,
			UnsupportedDocFormat
		}

		public bool NeedsLock;
		public bool ModifiedInMemory;
		public DiskStatusEnum DiskStatus;

		public DocumentStatus(bool needsLock, bool modifiedInMemory, DiskStatusEnum diskStatus)
		{
			NeedsLock = needsLock;
			ModifiedInMemory = modifiedInMemory;
			DiskStatus = diskStatus;
		}

        /// <summary>
        /// Sets only the disk status and leaves both flags false.
        /// </summary>
        public DocumentStatus(DiskStatusEnum diskStatus)
            : this(false, false, diskStatus)
        {
        }
	}
}
