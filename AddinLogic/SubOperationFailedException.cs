/*
 * Defines exceptions that carry an Op in the Operation property and, in the generic subclass, a
 * Result of type TResult. Catching SubOperationFailedExceptionBase gives Operation whatever the
 * result type, while catching SubOperationFailedException<TResult> for a given type also gives the
 * result. Both values are set only in the constructors, since the setters are private. No message
 * is passed to the base Exception.
 */
#region

using Op = Addin.Resources.MH.Op;

#endregion

namespace Addin.Logic
{
    public abstract class SubOperationFailedExceptionBase : System.Exception
    {
        #region Fields

        private Op operation;

        #endregion

        #region Constructors

        public SubOperationFailedExceptionBase(Op op)
        {
            Operation = op;
        }

        #endregion

        #region Public Properties

        public Op Operation
        {
            get { return operation; }

            private set { operation = value; }
        }

        #endregion
    }

    public class SubOperationFailedException<TResult> : SubOperationFailedExceptionBase
    {
        #region Constructors

        public SubOperationFailedException(Op op, TResult result)
            : base(op)
        {
            Result = result;
        }

        #endregion

        #region Fields

        private TResult result;

        #endregion

        #region Public Properties

        public TResult Result
        {
            get
            {
                return result;
            }
            private set
            {
                result = value;
            }
        }

        #endregion
    }
}
