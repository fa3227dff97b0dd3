/*
 * Attribute for any target that carries a single name string, set once in its constructor.
 */
using System;

namespace Tools.Helper
{
    [AttributeUsage(AttributeTargets.All)]
    public class DisplayAttribute : Attribute
    {
        public string Name { get; private set; }

        public DisplayAttribute(string name)
        {
            Name = name;
        }
    }
}
