/*
 * Progress window contract: it is shown over a parent, updated per file, and given the command
 * result and the final report. Cancel and safe quit use CancelEventHandler so handlers can set
 * Cancel, while the other events are plain.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Addin.Logic.Views 
{
    public interface IWaitView : IView
	{
		event CancelEventHandler CancelClick;
        event CancelEventHandler SafeQuitClick;
		event EventHandler CloseClick;
		event EventHandler DetailsClick;
		event EventHandler OpenFolderClick;
        event EventHandler Shown;

		void Execute(IWin32Window parent);

		void UpdateFileStatus(string path, string status);

		void SetCommandResult(CommandResult result);

		void SetControlsProgressFinished(StatusReport report);
	}

	public delegate IWaitView CreateWaitViewDelegate();
}
