/*
 * Adds a repository root and a nullable IsRemoteUpdated flag to SvnResult.
 */
namespace Core
{
    public class SvnInfoResult : SvnResult
    {
        public string RepositoryRoot;
        public bool? IsRemoteUpdated;
    }
}
