/*
 * Opens a directory; setup picks a no-op or explorer implementation.
 */
namespace Addin.Setup.CustomActions.Svn
{
    public interface IOpenWorkingCopyProvider
    {
        void Open(string dir);
    }
}
