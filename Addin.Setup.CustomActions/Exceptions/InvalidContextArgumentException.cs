/*
 * Exception for an invalid context argument, whose message appends the parameter name to the given
 * text.
 */
using System;

namespace Addin.Setup.CustomActions.Exceptions
{
  public class InvalidContextArgumentException : Exception
  {
    public InvalidContextArgumentException(string parameterName, string message) : base(string.Format("{0}. Parameter name: {1}", message, parameterName))
    {
    }
  }
}
