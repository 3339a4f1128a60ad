/*
 * Declares delegates for cancellable callbacks and for plain or exception-receiving invocations.
 * It also declares the application controller contract, which opens operation contexts from ribbon
 * or task pane data in plain, licensed or background form, reports licensing and raises document
 * and window events.
 */
using System;
using System.Windows.Forms;
using Addin.Logic.Automata;
using Utils;

namespace Addin.Logic
{
    /// <summary>
    /// Handlers receive cancel by reference, so a value one subscriber sets is seen by later
    /// subscribers and by the code that raised the event.
    /// </summary>
    public delegate void CancellableEventHandler(object sender, ref bool cancel);
    public delegate void InvokeDelegate();
    public delegate void InvokeFinallyDelegate(Exception exception);

	public interface IApplicationController : IDisposable
	{
		bool SupportUserMultiEditing { get; }

		IOperationContext OpenLicensedOperationContext(IPrirovanRibbonData addinData, OpSettings settings);
        IOperationContext OpenBackgroundOperationContext(IPrirovanRibbonData addinData);
		IOperationContext OpenOperationContext(IPrirovanRibbonData addinData, OpSettings settings);
		IOperationContext OpenOperationContext(IPrirovanTaskpaneData taskpaneData,
									IShowLogController showLogController, OpSettings settings);
		IOperationContext OpenBackgroundOperationContext(IPrirovanTaskpaneData taskpaneData, IShowLogController showLogController);

		event EventHandler DocumentNew;
		event EventHandler DocumentOpen;
		event EventHandler WindowActivate;
		event EventHandler DocumentBeforeSave;
		/// <summary>
		/// Unlike the other events, this one uses the cancellable signature, so subscribers can
		/// answer back through the cancel flag.
		/// </summary>
		event CancellableEventHandler DocumentBeforeClose;
		bool IsLicensed();

		IOperationContext OpenLicensedOperationContext(IPrirovanRibbonData addinData,
		                                               IShowLogController showLogController, OpSettings settings);
	}
}
