/*
 * Attribute for classes, at most once each, that discards its string argument.
 */
using System;

namespace Embedded
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
