/*
 * Marks a class, possibly more than once, with a pair of source and target types it maps between;
 * subclasses do not inherit the mark.
 */
using System;

namespace Opc.DaldaNix
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class OpcDataTypeMapperAttribute : Attribute
    {
        public OpcDataTypeMapperAttribute(
            Type sourceType,
            Type targetType)
        {
            this.SourceType = sourceType;
            this.TargetType = targetType;
        }

        public Type SourceType { get; }

        public Type TargetType { get; }
    }
}
