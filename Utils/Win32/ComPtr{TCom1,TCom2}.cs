using System.Threading;
using System.Runtime.CompilerServices;
using System;

namespace Utils.Win32
{
	/// <summary>
	/// Smart com objects wrapper.
	/// Can freely use Subscribe() and UnSubscribe() themselves.
	/// </summary>
	/// <typeparam name="TCom1"></typeparam>
	/// <typeparam name="TCom2"></typeparam>
	public class ComPtr<TCom1, TCom2> : Utils.Win32.ComPtr<TCom1> where TCom1 : class where TCom2 : class
	{
		/// <summary>
		/// Operation on the com object seen as TCom2.
		/// </summary>
		/// <param name="comObj"></param>
		public delegate void Operation2Del(TCom2 comObj);

		/// <summary>
		/// Subscribe del.
		/// </summary>
		private Operation2Del subscribeDel;

		/// <summary>
		/// UnSubscribe del.
		/// </summary>
		private Operation2Del unSubscribeDel;

		/// <summary>
		/// Subscribes count.
		/// </summary>
		private int subscribes;

		/// <summary>
		/// Initializes a new instance of the Utils.Win32.ComPtr2 class.
		/// </summary>
		/// <param name="comObj">Com object to hold.</param>
		public ComPtr(TCom1 comObj) : base(comObj)
		{
			// The base constructor already stores comObj, so this assignment is redundant but
			// harmless.
			this.comObj = comObj;
		}

		/// <summary>
		/// Initializes a new instance of the Utils.Win32.ComPtr2 class.
		/// </summary>
		/// <param name="comObj">Com object to hold.</param>
		/// <param name="subscribeDel">Subscribe delegate.</param>
		/// <param name="unSubscribeDel">UnSubscribe delegate.</param>
		public ComPtr(TCom1 comObj, Operation2Del subscribeDel, Operation2Del unSubscribeDel) : base(comObj)
		{
			this.comObj = comObj;
			this.subscribeDel = subscribeDel;
			this.unSubscribeDel = unSubscribeDel;
			// The counter tracks how many times subscribeDel has run, so UnSubscribe can undo each
			// one.
			this.subscribes = 0;
		}

		/// <summary>
		/// Subscribe.
		/// </summary>
		public void Subscribe()
		{
			lock (this.syncObj) {
				// Earlier subscriptions are removed first, so the count is never more than one
				// after this method returns.
				this.UnSubscribe();
				// If the delegate throws, the count is not incremented. The monitor is re-entrant,
				// so the nested UnSubscribe can take the same lock.
				this.subscribeDel(PtrAs2);
				this.subscribes++;
			}
		}

		/// <summary>
		/// UnSubscribe.
		/// </summary>
		public void UnSubscribe()
		{
			lock (this.syncObj) {
				while (this.subscribes > 0) {
					// If the cast in PtrAs2 fails, the delegate receives null.
					this.unSubscribeDel(PtrAs2);
					this.subscribes--;
				}
			}
		}

		/// <summary>
		/// Gets comObj As TCom2.
		/// </summary>
		public TCom2 PtrAs2 {
			get { return this.comObj as TCom2;
			}
		}

		/// <summary>
		/// Dispose with UnSubscribe.
		/// </summary>
		public override void Dispose()
		{
			lock (this.syncObj) {
				try {
					if (this.comObj != null) {
						// Subscriptions are removed while the object is still held, because
						// DisposeInternal then clears the reference.
						this.UnSubscribe();
					}
				} finally {
					// The reference is cleared even if unsubscribing throws.
					this.DisposeInternal();
				}
			}
		}
	}
}
