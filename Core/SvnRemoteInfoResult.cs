/*
 * Carries only a nullable IsRemoteUpdated flag, with none of the SvnResult fields.
 */
namespace Core
{
    public class SvnRemoteInfoResult
    {
        public bool? IsRemoteUpdated;
    }
}
