/*
 * Holds the current state, the pending request and the result for the automation classes, and
 * moves all three together. Every move method ends in MoveToStateWithResultAndRequest, so a move
 * that names no request sets NoRequest, and a move that names no result sets default(TResult).
 */
namespace Addin.Logic
{
    internal class StateManager<TState, TResult>
    {
        private TState currentState;
        private CommonAutoRequest currentRequest;
        private TResult currentResult;

        public StateManager(TState startState)
        {
            MoveToState(startState);
        }

        public CommonAutoRequest CurrentRequest
        {
            get { return currentRequest; }
            set { currentRequest = value; }
        }

        public TResult CurrentResult
        {
            get { return currentResult; }
            set { currentResult = value; }
        }

        public TState CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }

        public void MoveToStateWithResultAndRequest(TState newState, TResult newResult, CommonAutoRequest newRequest)
        {
            CurrentState = newState;
            CurrentResult = newResult;
            CurrentRequest = newRequest;
        }

        /// <summary>
        /// Resets the result to default(TResult), which for the automation Result enums is Unknown,
        /// their first member.
        /// </summary>
        public void MoveToStateWithRequest(TState newState, CommonAutoRequest newRequest)
        {
            MoveToStateWithResultAndRequest(newState, default(TResult), newRequest);
        }

        public void MoveToStateWithResult(TState newState, TResult newResult)
        {
            MoveToStateWithResultAndRequest(newState, newResult, CommonAutoRequest.NoRequest);
        }

        public void MoveToState(TState newState)
        {
            MoveToStateWithResult(newState, default(TResult));
        }
    }
}
