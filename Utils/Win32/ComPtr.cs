using System.Threading;
using System.Runtime.CompilerServices;
using System;

namespace Utils.Win32
{
	/// <summary>
	/// ComPtr.
	/// </summary>
	/// <typeparam name="TCom"></typeparam>
	public class ComPtr<TCom> : IDisposable where TCom : class
	{
		/// <summary>
		/// Com object to hold.
		/// </summary>
		protected TCom comObj;

		/// <summary>
		/// Lock obj
		/// </summary>
		protected object syncObj = new object();

		/// <summary>
		/// Initializes a new instance of the Utils.Win32.ComPtr class.
		/// </summary>
		/// <param name="comObj">Com object to hold.</param>
		public ComPtr(TCom comObj)
		{
			// The wrapper holds a reference only; it never releases the COM object itself.
			this.comObj = comObj;
		}

		/// <summary>
		/// Gets comObj.
		/// </summary>
		public TCom Ptr {
			get { return comObj;
			}
		}

		/// <summary>
		/// Clones this ComPtr.
		/// </summary>
		/// <returns>ComPtr clone.</returns>
		public ComPtr<TCom> Clone()
		{
			// The clone shares the same COM object but has its own lock, so disposing one does not
			// clear the other.
			return new ComPtr<TCom>(comObj);
		}

		/// <summary>
		/// Dispose using synchronization.
		/// </summary>
		protected void DisposeInternal()
		{
			// Only the reference is dropped; Ptr returns null after this.
			this.comObj = null;
		}

		/// <summary>
		/// Dispose using syncronization.
		/// </summary>
		public virtual void Dispose()
		{
			// The lock serialises disposal with the subscribe calls in derived classes that share
			// syncObj.
			lock (this.syncObj) {
				this.DisposeInternal();
			}
		}
	}
}
