/*
 * Base for nullable integer measurements stored as a 4-byte blob. Each subclass supplies its own
 * blob type ID.
 */
using DatabaseClasses;
using System;
using System.Collections.Generic;

namespace ClientModels.Models.Measurement
{
    public abstract class MeasurementIntValue : BlobContainer
    {
        protected abstract override int GetTypeID();

        public int? Value { get; set; }

        public override byte[] GetBlobData()
        {
            // Null and negative values both give an empty blob, because a lifted comparison with
            // null is false. For example, -3 is not stored.
            return Value >= 0 ? BitConverter.GetBytes((int)Value) : Array.Empty<byte>();
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // A response of fewer than 4 bytes is read as null.
            Value = response == null || response.Count < sizeof(int)
                ? default(int?)
                : BitConverter.ToInt32(response.ToArray(), 0);
        }
    }
}
