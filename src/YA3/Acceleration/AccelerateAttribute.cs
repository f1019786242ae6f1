/*
 * Defines a method-only attribute that can be applied several times per method and carries an
 * optional name, null when none is given.
 */
using System;

namespace SyriFen.YA3.Acceleration
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class AccelerateAttribute : Attribute
    {
        public string Name;

        public AccelerateAttribute()
        {
            Name = null;
        }
        public AccelerateAttribute(string n)
        {
            Name = n;
        }
    }
}
