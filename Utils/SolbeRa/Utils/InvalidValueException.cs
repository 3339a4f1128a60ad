/*
 * Base exception for rejected dates, numbers and versions, with one subclass for each kind so
 * callers can catch them together or separately. The parameterless constructors keep the default
 * message. The wrapping ones set "Invalid value!" and keep the cause as the inner exception.
 */
using System;

namespace SolbeRa.Utils
{
    public abstract class InvalidValueException : Exception
    {
        protected InvalidValueException()
        {
        }

        protected InvalidValueException(Exception innerException) : base("Invalid value!", innerException)
        {
        }
    }

    public class InvalidDateException : InvalidValueException
    {
        public InvalidDateException()
        {
        }

        public InvalidDateException(Exception inner) : base(inner)
        {
        }
    }

    public class InvalidNumberException : InvalidValueException
    {
        public InvalidNumberException()
        {
        }

        public InvalidNumberException(Exception innerException) : base(innerException)
        {
        }
    }

    public class InvalidVersionException : InvalidValueException
    {
        public InvalidVersionException()
        {
        }

        public InvalidVersionException(Exception innerException) : base(innerException)
        {
        }
    }
}
