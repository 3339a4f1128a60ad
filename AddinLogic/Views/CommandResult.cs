/*
 * Pairs a command outcome with a message and the operation's StatusReport;
 * IWaitView.SetCommandResult takes it.
 */
using Addin.Logic;

namespace Addin.Logic.Views
{
	public struct CommandResult
	{
		public CommandResultEnum Result;
		public string Message;
		public StatusReport Report;

		public CommandResult(CommandResultEnum result, string message, StatusReport report)
		{
			Result = result;
			Message = message;
			Report = report;
		}
	}
}
