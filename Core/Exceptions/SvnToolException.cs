using System;
using SharpSvn;

namespace Core.Exceptions
{
    /// <summary>
    /// Represents Subversion operation error.
    /// </summary>
    [Serializable]
    public class SvnToolException : Exception
    {
        /// <summary>
        /// Readonly: every constructor sets the code once, and it never changes afterwards.
        /// </summary>
        readonly SvnToolResult errorCode;

        /// <summary>
        /// Gets SharpSvn exception result code.
        /// </summary>
        public SvnToolResult ErrorCode
        {
            get { return this.errorCode; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvnToolException" /> class.
        /// </summary>
        /// <param name="svnException">SharpSvn exception to be wrapped.</param>
        /// <param name="errorCode">SharpSvn exception error code.</param>
        public SvnToolException(SvnException svnException, SvnToolResult errorCode)
            : base("Subversion operation failed.", svnException)
        {
            this.errorCode = errorCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvnToolException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public SvnToolException(string message)
            : base(message)
        {
            this.errorCode = SvnToolResult.Unexpected;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvnToolException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="result">Subversion operation error code.</param>
        public SvnToolException(string message, SvnToolResult result)
            : base(message)
        {
            this.errorCode = result;
        }
    }
}
