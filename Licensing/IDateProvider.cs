/*
 * Supplies the current date in UTC, so checks can run against a controllable clock.
 */
using System;
namespace Licensing
{
    public interface IDateProvider
    {
        DateTime GetCurrentDateUtc();
    }
}
