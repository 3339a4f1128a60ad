/*
 * Receives progress notifications and builds a StatusReport for an execution path.
 */
using System.Windows.Forms;
using Utils;
using Utils.Win32;

namespace Addin.Logic
{
    public interface IStatusWatcher
    {
        void Notify(NotificationArgs args);
        StatusReport GetReport(string executionPath);

    }
}
