/*
 * Exception type whose only constructor takes no arguments.
 */
using System;
using System.Windows.Forms;

namespace Addin.UI
{
    public class OperationNotAllowedException : Exception
    {

        public OperationNotAllowedException()
        {
        }
    }
}
