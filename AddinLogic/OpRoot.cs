/*
 * Roots an operation can work on, including autodetection.
 */
namespace Addin.Logic
{
	public enum OpRoot
	{
		Unknown,
		Document,
		DocumentFolder,
		Autodetect,
        None,
        WorkingCopy
	}
}
