/*
 * Operation settings, holding only the root an operation works on.
 */
namespace Addin.Logic
{
	public struct OpSettings
	{
	    public OpRoot OperationRoot;

	    public OpSettings(OpRoot operationRoot)
		{
			OperationRoot = operationRoot;
		}
	}
}
