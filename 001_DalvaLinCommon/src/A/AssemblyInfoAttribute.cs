/*
 * Defines an attribute whose constructor accepts a string and discards it.
 */
using System;

namespace A
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
            
        }
    }
}
