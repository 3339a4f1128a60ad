/*
 * Supplies the licensing library with the current time, always in UTC.
 */
using System;

namespace Addin.UI
{
    internal class DateProvider : Licensing.IDateProvider
    {
        #region IDateProvider Members
        public DateTime GetCurrentDateUtc()
        {
            return DateTime.UtcNow;
        }

        #endregion
    }
}
