/*
 * Holds a license number typed into three four-character hex fields and checks it: the two data
 * fields are split into four bytes whose sum must equal the value of the third field. Each setter
 * drops input longer than four characters. On a real change it notifies the computed
 * LicenseNumberIsValid and IsLicenseNumberEntering properties and raises LicenseNumberChanged,
 * which LicenseInfo forwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using GalaSoft.MvvmLight;

namespace SELROVIA.License.Manager.Model
{
    public class LicenseNumber : ObservableObject
    {
        public event Action LicenseNumberChanged;

        private string _part1;
        public string Part1
        {
            get => _part1;
            set
            {
                // Over-long input is discarded silently and the previous value stays; null passes
                // because the null-conditional comparison evaluates to false.
                if (value?.Length > 4)
                    return;

                if (Set(ref _part1, value))
                {
                    // Both derived properties have no backing field, so bindings only refresh them
                    // when they are announced explicitly here.
                    RaisePropertyChanged(() => LicenseNumberIsValid);
                    RaisePropertyChanged(() => IsLicenseNumberEntering);
                    LicenseNumberChanged?.Invoke();
                }
            }
        }

        private string _part2;
        public string Part2
        {
            get => _part2;
            set
            {
                if (value?.Length > 4)
                    return;

                if (Set(ref _part2, value))
                {
                    RaisePropertyChanged(() => LicenseNumberIsValid);
                    RaisePropertyChanged(() => IsLicenseNumberEntering);
                    LicenseNumberChanged?.Invoke();
                }
            }
        }

        private string _crc;
        public string Crc
        {
            get => _crc;
            set
            {
                if (value?.Length > 4)
                    return;

                if (Set(ref _crc, value))
                {
                    RaisePropertyChanged(() => LicenseNumberIsValid);
                    RaisePropertyChanged(() => IsLicenseNumberEntering);
                    LicenseNumberChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// True as soon as any single field holds text, even though the number is still incomplete.
        /// </summary>
        public bool IsLicenseNumberEntering
        {
            get
            {
                return !string.IsNullOrEmpty(_part1) ||
                       !string.IsNullOrEmpty(_part2) ||
                       !string.IsNullOrEmpty(_crc);
            }
        }

        private bool GetIsLicenseNumberComplete()
        {
            // Only checks that each field has exactly four characters; the checksum test in
            // LicenseNumberIsValid runs only after this passes.
            return (
                       !string.IsNullOrEmpty(_part1) &&
                       !string.IsNullOrEmpty(_part2) &&
                       !string.IsNullOrEmpty(_crc) &&
                       _part1.Length == 4 &&
                       _part2.Length == 4 &&
                       _crc.Length == 4
                    );
        }

        public bool LicenseNumberIsValid
        {
            get
            {
                // Check if the license number is complete 
                if (GetIsLicenseNumberComplete())
                {
                    // Check if the crc-number is valid
                    if (ushort.TryParse(_crc, NumberStyles.HexNumber, null, out ushort val))
                    {
                        // Each data field is read as two hex byte pairs, the first two characters
                        // first.
                        var bytes = new List<byte>();
                        string tmp = _part1.Substring(0, 2);
                        bytes.Add(byte.Parse(tmp, NumberStyles.HexNumber));
                        tmp = _part1.Substring(2, 2);
                        bytes.Add(byte.Parse(tmp, NumberStyles.HexNumber));

                        tmp = _part2.Substring(0, 2);
                        bytes.Add(byte.Parse(tmp, NumberStyles.HexNumber));
                        tmp = _part2.Substring(2, 2);
                        bytes.Add(byte.Parse(tmp, NumberStyles.HexNumber));

                        // Worked example: Part1 0102 and Part2 0304 give bytes 1, 2, 3 and 4,
                        // which sum to 10, so Crc must be 000A (hex parsing accepts either letter
                        // case). The sum is at most 4 × 255 = 1020, so the ushort cannot overflow.
                        ushort mod = 0;
                        foreach (byte c in bytes)
                        {
                            mod += c;
                        }

                        if (mod == val)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        internal void Init()
        {
            // Clearing goes through the setters rather than the fields, so every part that was not
            // already null fires its notifications and LicenseNumberChanged.
            Part1 = null;
            Part2 = null;
            Crc = null;
        }

        public override string ToString()
        {
            // An incomplete or invalid entry yields an empty string, which LicenseInfo uses to
            // decide whether a number is present.
            return LicenseNumberIsValid ? $"{Part1}-{Part2}-{Crc}" : string.Empty;
        }
    }
}
