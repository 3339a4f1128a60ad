namespace Utils
{
	/// <summary>
	/// Status used by CollisionResolver to filter results.
	/// </summary>
	public enum OperationStatus
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Undefined.
		/// </summary>
		Undefined = 1,

		/// <summary>
		/// Updated.
		/// </summary>
		Updated = 2,

		/// <summary>
		/// Conflicted.
		/// </summary>
		ErrorConflicted = 3,

		/// <summary>
		/// Obstructed.
		/// </summary>
		ErrorObstructed = 4,

		/// <summary>
		/// Replaced.
		/// </summary>
		Replaced = 5,

		/// <summary>
		/// Deleted.
		/// </summary>
		Deleted = 6,

		/// <summary>
		/// Added.
		/// </summary>
		Added = 7,

		/// <summary>
		/// PropertyChanged.
		/// </summary>
		PropertyChanged = 8,

		/// <summary>
		/// LockingFailed.
		/// </summary>
		ErrorLockingFailed = 9,

		/// <summary>
		/// Modified.
		/// </summary>
		Modified = 10,

		/// <summary>
		/// Copied.
		/// </summary>
		Copied = 11,

		/// <summary>
		/// RevertFailed.
		/// </summary>
		ErrorRevertFailed = 12,

		/// <summary>
		/// Skipped.
		/// </summary>
		Skipped = 13,

		/// <summary>
		/// Resolved.
		/// </summary>
		Resolved = 14,

		/// <summary>
		/// Reverted.
		/// </summary>
		Reverted = 15,

		/// <summary>
		/// Restored.
		/// </summary>
		Restored = 16,

		/// <summary>
		/// AlreadyExists.
		/// </summary>
		ErrorAlreadyExists = 17,

		/// <summary>
		/// Undefined Error.
		/// </summary>
		ErrorUndefined = 18,

		TreeConflict = 19,
		UpdateStarted = 20,
		ExternalFailed = 21,
		Unversioned = 22,
		Imported = 23,
		Committed = 24,
		NotVersioned = 25,
		Locked = 26,
		Missing = 27,
		External = 28,
		Ignored = 29,
		Unchanged = 30
	}
}
