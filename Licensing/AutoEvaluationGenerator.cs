/*
 * Builds a new auto-evaluation license record from the current date and the running software
 * version. The date is converted to UTC and cut to midnight, and the expiry counts the generation
 * day as day one of the period. With the 30-day default, the expiry is the generation day plus 29
 * days.
 */
using System;
using SolbeRa.Licensing.Common;
using SolbeRa.Utils;
namespace Licensing
{
    internal class AutoEvaluationGenerator
    {
        internal const int DefaultEvaluationPeriodDays = 30;
        internal AutoEvaluationLicenseStruct Generate(DateTime currentDate, Version currentSoftwareVersion)
        {
            // Dropping the time part keeps both stored dates at midnight, so expiry comparisons
            // work on whole days.
            var dateAlways = new DateTimeVersionHelper().ConvertDateTimeToUtc(currentDate).Date;
            var autoLicenseStruct = new AutoEvaluationLicenseStruct
            {
                GenerationDate = dateAlways,
                GenerationSoftwareVersion = currentSoftwareVersion,
                ExpirationDate = dateAlways.AddDays(DefaultEvaluationPeriodDays - 1),
            };
            return autoLicenseStruct;
        }
    }
}
