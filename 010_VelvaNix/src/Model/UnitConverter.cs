/*
 * Keeps a table, shared by the whole process, of one-way conversion functions keyed by source and
 * target unit ID. RegisterConversion fills the table and Convert applies the entry for a pair.
 */
namespace VelvaNix.Model
{
    using System;
    using System.Collections.Generic;

    public static class UnitConverter
    {
        private static Dictionary<Tuple<int, int>, Func<double, double>> Conversions =
            new Dictionary<Tuple<int, int>, Func<double, double>>();

        public static double Convert(int fromUnitId, int toUnitId, double value)
        {
            if (fromUnitId == toUnitId)
            {
                return value;
            }

            // Tuple compares by its items, so a new key finds the registered entry. The reverse of
            // a pair is not derived and must be registered separately.
            if (Conversions.TryGetValue(new Tuple<int, int>(fromUnitId, toUnitId), out Func<double, double> conversionFunction))
            {
                return conversionFunction(value);
            }

            throw new NotSupportedException("Conversion not supported");
        }

        public static void RegisterConversion(int fromUnitId, int toUnitId, Func<double, double> conversion)
        {
            // Each pair can be registered once. A second registration throws instead of replacing
            // the first.
            if (Conversions.ContainsKey(new Tuple<int, int>(fromUnitId, toUnitId)))
            {
                throw new Exception("Conversion already exists");
            }

            Conversions.Add(new Tuple<int, int>(fromUnitId, toUnitId), conversion);
        }
    }
}
