using System;

namespace Squid
{
    /// <summary>
    /// Bounds a float property; the inspector edits it with a slider from Min to Max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class ValueRangeAttribute : Attribute
    {
        public ValueRangeAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }

        public float Min { get; private set; }

        public float Max { get; private set; }
    }
}
