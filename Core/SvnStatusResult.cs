/*
 * Redeclares three flags as plain bools that hide the nullable base fields, and StatusHelper
 * writes these.
 */
namespace Core
{
    public class SvnStatusResult : SvnResult
    {
        public bool IsModified;
        public bool IsConflicted;
        public bool IsTreeConflict;
        public bool? IsRemoteUpdated;
    }
}
