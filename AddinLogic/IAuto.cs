/*
 * Contract for step-by-step automations reporting a result and a follow-up request.
 */
namespace Addin.Logic
{
    public interface IAuto<TResult> where TResult : struct
    {
        TResult CurrentResult { get; }
        bool IsSuccessResult { get; }
        CommonAutoRequest CurrentRequest { get; }
        bool ExecuteStep();
    }
}
