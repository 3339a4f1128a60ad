using System;

namespace Utils.Win32
{
	/// <summary>
	/// Application that owns a window with a caption.
	/// </summary>
	public interface IWin32Application : IDisposable
	{
		/// <summary>
		/// Gets or sets application caption.
		/// </summary>
		string Caption { get; set; }
	}
}
