/*
 * Exception for an enum value that a switch does not handle; it keeps the value and names it in
 * its message.
 */
using System;

namespace Utils.Exceptions
{
    public class UnknownEnumValueException : DeveloperException
    {
        private readonly object enumValue;

        public object EnumValue
        {
            get { return enumValue; }
        }

        public UnknownEnumValueException(object enumValue) : base(String.Format("Unsupported enum value: {0}", enumValue))
        {
            this.enumValue = enumValue;
        }
    }
}
