/*
 * Outcome of a Subversion setup step: a failure carries a user-facing message, and a success
 * carries an empty one.
 */
namespace Addin.Setup.CustomActions.Svn
{
	internal class SubversionOperationResult
	{
		public readonly string UserErrorMessage;
		public readonly bool IsSuccess;

		public SubversionOperationResult(string userErrorMessage)
		{
			IsSuccess = false;
			UserErrorMessage = userErrorMessage;
		}

		/// <summary>
		/// Passing false gives a failure with an empty message.
		/// </summary>
		public SubversionOperationResult(bool isSuccess)
		{
			IsSuccess = isSuccess;
			UserErrorMessage = string.Empty;
		}
	}
}
