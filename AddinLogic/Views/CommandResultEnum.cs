/*
 * Outcome of a command, from success to error.
 */
namespace Addin.Logic.Views 
{
	public enum CommandResultEnum
	{
		Unknown,
		Success,
		Warning,
		Error
	}
}
