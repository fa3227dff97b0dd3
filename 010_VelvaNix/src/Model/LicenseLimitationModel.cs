/*
 * A single static flag switches every limit between a licensed and an unlicensed value: for
 * example, 20 devices instead of 1, a 60-minute log time instead of an unlimited one, and 15
 * customers and sites.
 */
using System;

namespace VelvaNix.Model
{
    internal static class LicenseLimitationModel
    {
        private static bool _isLicenseValid = false;

        internal static bool IsLicenseValid 
        { 
            get => _isLicenseValid; 
            set => _isLicenseValid = value; 
        }

        internal static int MaxSelectedDevices { get => IsLicenseValid ? 20 : 1; }

        internal static TimeSpan MaxLogTime { get => IsLicenseValid ? TimeSpan.MaxValue : TimeSpan.FromMinutes(60); }

        internal static int MaxCountCustomers { get => IsLicenseValid ? int.MaxValue : 15; }

        internal static int MaxCountSites { get => IsLicenseValid ? int.MaxValue : 15; }

        internal static bool CanExportPdf { get => IsLicenseValid; }

        internal static bool IsDatastorageActive { get => IsLicenseValid; }

        /// <summary>
        /// Measures elapsed seconds against local time; unlicensed, the limit is reached after 3600
        /// s.
        /// </summary>
        internal static bool IsMaxLogTimeReached(DateTime startTime)
        {
            var passedTime = DateTime.Now.Subtract(startTime).TotalSeconds;
            return passedTime >= MaxLogTime.TotalSeconds;
        }

        internal static bool CanTimedMeasurement { get => IsLicenseValid; }
    }
}
