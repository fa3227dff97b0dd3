/*
 * Splits an array or list into consecutive, lazily evaluated chunks of a given size.
 */
using System.Collections.Generic;
using System.Linq;

namespace SELROVIA.Modbus.Extensions
{
    public static class EnumerableExtension
    {
        public static IEnumerable<IEnumerable<T>> Split<T>(this T[] array, int size)
        {
            // Float division keeps a short last chunk: 10 items with size 4 gives 2.5, so the
            // chunks hold 4, 4 and 2 items.
            for (var i = 0; i < (float)array.Length / size; i++)
                yield return array.Skip(i * size).Take(size);
        }

        public static IEnumerable<IEnumerable<T>> Split<T>(this List<T> array, int size)
        {
            for (var i = 0; i < (float)array.Count / size; i++)
                yield return array.Skip(i * size).Take(size);
        }
    }
}
