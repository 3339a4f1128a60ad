/*
 * A task pane control that is initialized with controllers and an application wrapper, and exposes
 * its own control and a child control.
 */
using System;
using System.Windows.Forms;
using Addin.Logic;

namespace Addin.UI.Controls
{
    public interface IPrirovanTaskpane : IDisposable
    {
        void Init(
            IUserInteractionController uic,
            IApplicationWrapper application,
            IApplicationController ac,
            IShowLogController showLogController);

        UserControl Self { get;}

        UserControl Child { get; }

    }
}
