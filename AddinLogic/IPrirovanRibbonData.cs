/*
 * Ribbon-side data: the user's commit message and the status cache.
 */
namespace Addin.Logic
{
    public interface IPrirovanRibbonData
    {
        string UserCommitMessage { get; }
        void ApplyCurrentUserCommitMessage();

        IStatusCache StatusCache { get; }

    }
}
