/*
 * Validation helpers for dates and four-part versions. Each check throws a subclass of
 * InvalidValueException instead of returning false. The version overloads all end in the
 * six-argument EnsureVersionIsValid, which range-checks each part and rejects 0.0.0.0.
 */
using System;

namespace SolbeRa.Utils
{
    public class DateTimeVersionHelper
    {
        public DateTime ConvertDateTimeToUtc(DateTime dateTime)
        {
            // Unspecified values are returned unchanged, not treated as local time; only Local
            // values are converted.
            if (dateTime.Kind == DateTimeKind.Utc || dateTime.Kind == DateTimeKind.Unspecified)
            {
                return dateTime;
            }
            if (dateTime.Kind == DateTimeKind.Local)
            {
                return dateTime.ToUniversalTime();
            }
            return dateTime;
        }

        public void EnsureDateIsValid(int yyyy, int mm, int dd)
        {
            try
            {
                // The DateTime constructor does the calendar check, so yyyy=2001, mm=2, dd=29
                // throws. ArgumentOutOfRangeException derives from ArgumentException and is caught
                // here too.
                new DateTime(yyyy, mm, dd, 0, 0, 0, DateTimeKind.Utc);
            }
            catch (ArgumentException e)
            {
                throw new InvalidDateException(e);
            }
        }

        public void EnsureNumberIsInRange(int version, int maxVersionValue)
        {
            if (version < 0 || version > maxVersionValue)
            {
                throw new InvalidNumberException();
            }
        }

        public void EnsureVersionIsValid(Version version, int maxValue123, int maxValue4)
        {
            // Build and Revision of a Version are -1 when not set, so new Version(1, 2) fails the
            // range check.
            EnsureVersionIsValid(version.Major, version.Minor, version.Build, version.Revision, maxValue123, maxValue4);
        }

        public void EnsureVersionIsValid(int major, int minor, int build, int revision)
        {
            // Without explicit limits each part may go up to int.MaxValue, so only negative parts
            // and an all-zero version fail.
            EnsureVersionIsValid(major, minor, build, revision, int.MaxValue, int.MaxValue);
        }

        public void EnsureVersionIsValid(Version version)
        {
            EnsureVersionIsValid(version.Major, version.Minor, version.Build, version.Revision);
        }

        public void EnsureVersionIsValid(int major, int minor, int build, int revision, int maxValue123, int maxValue4)
        {
            EnsureNumberIsInRange(major, maxValue123);
            EnsureNumberIsInRange(minor, maxValue123);
            EnsureNumberIsInRange(build, maxValue123);
            EnsureNumberIsInRange(revision, maxValue4);

            // A version that is zero in every part is rejected even though each part alone is in
            // range.
            if (major == 0 && minor == 0 && build == 0 && revision == 0)
            {
                throw new InvalidVersionException();
            }
        }
    }
}
