/*
 * Stores an optional yes/no flag as a blob of type 17. Null is written as an empty blob and is
 * read back as null.
 */
using System;
using System.Collections.Generic;

namespace ClientModels.Models.Measurement
{
    public class MeasurementDerivate : DatabaseClasses.BlobContainer
    {
        public bool? Derivate { get; set; }

        public bool IsSelected => Derivate != null;

        public override byte[] GetBlobData()
        {
            // A set value is written as the single byte that BitConverter produces for a bool.
            return Derivate == null ? Array.Empty<byte>() : BitConverter.GetBytes((bool)Derivate);
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // Only the first byte is read, and a null or empty response gives null, which shows as
            // "---".
            Derivate = response == null || response.Count < 1
                ? default(bool?)
                : BitConverter.ToBoolean(response.ToArray(), 0);
        }

        protected override int GetTypeID() => 17;

        public override string ToString()
        {
            if (!IsSelected)
                return "---";
            return $"{Derivate}";
        }
    }
}
