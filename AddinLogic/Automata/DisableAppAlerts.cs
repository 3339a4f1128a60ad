/*
 * Turns the context's DisplayAlerts off for the object's lifetime; Dispose turns it back on only
 * if it was on at construction, so alerts that were already off stay off.
 */
using System;

namespace Addin.Logic.Automata {
	public class DisableAppAlerts : IDisposable {
		private readonly IOperationContext context;
		private readonly bool displayAlerts;

		public DisableAppAlerts(IOperationContext context) {
			this.context = context;
			displayAlerts = context.DisplayAlerts;
			if(displayAlerts) {
				context.DisplayAlerts = false;
			}
		}

		public void Dispose() {
			if(displayAlerts) {
				context.DisplayAlerts = true;
			}
		}
	}
}
