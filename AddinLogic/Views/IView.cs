/*
 * Common view members: visibility, enabling, stopping and disposal state.
 */
namespace Addin.Logic.Views 
{
	public interface IView
	{
		bool Visible { get; }
		bool Enabled { get; set; }
		void Stop();
		bool IsDisposed { get; }

	}
}
