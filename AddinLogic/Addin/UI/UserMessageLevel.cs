/*
 * Levels of a user message, as passed to IViewFactory.ShowMessage.
 */
namespace Addin.UI
{
	public enum UserMessageLevel
	{
		Unknown,
		None,
		Info,
		Warning,
		Error,
		Question,
		RichText
	}
}
