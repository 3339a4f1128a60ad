/*
 * Possible outcomes of an execution, from Ok to Restart.
 */
namespace Addin.Logic.Enums
{
    public enum ExecutionResult
    {
        Ok,
        Cancel,
        Exception, 
        Quit,
        Restart
    }
}
