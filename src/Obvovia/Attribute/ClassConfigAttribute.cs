/*
 * Marks a class, at most once, with a key property name and an add-element name.
 */
using System;

namespace Obvovia.Attribute
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ClassConfigAttribute : System.Attribute
    {
        public string KeyPropertyName { get; set; }

        public string AddElementName { get; set; }
    }
}
