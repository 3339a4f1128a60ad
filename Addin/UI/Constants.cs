namespace Addin.UI
{
    /// <summary>
    /// Show log: revisions read when a document's log is first shown, and added by "next".
    /// </summary>
    public static class Constants
    {
        public const int ShowLogEntriesDefaultCount = 10;
        public const int ShowLogEntriesIncrementCount = 10;
    }
}
