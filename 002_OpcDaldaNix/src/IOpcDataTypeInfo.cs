using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the information about a data type.
    /// </summary>
    public interface IOpcDataTypeInfo
    {
        /// <summary>
        /// Gets the information about the base type, or <c>null</c>.
        /// </summary>
        IOpcDataTypeInfo BaseType { get; }

        /// <summary>
        /// Gets the preferred encoding of the type.
        /// </summary>
        OpcEncoding Encoding { get; }

        /// <summary>
        /// Gets the encoding mask of the type.
        /// </summary>
        OpcEncodingMask EncodingMask { get; }

        /// <summary>
        /// Gets the encodings of the type.
        /// </summary>
        OpcEncoding[] Encodings { get; }

        /// <summary>
        /// Gets a value indicating whether the type is an array type.
        /// </summary>
        bool IsArray { get; }

        /// <summary>
        /// Gets a value indicating whether the type is a type of the OPC UA specification.
        /// </summary>
        bool IsSystemType { get; }

        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        OpcName Name { get; }

        /// <summary>
        /// Gets the size of the type in bytes, or <c>null</c>.
        /// </summary>
        long? Size { get; }

        /// <summary>
        /// Gets the size of the type in bits, or <c>null</c>.
        /// </summary>
        long? SizeInBits { get; }

        /// <summary>
        /// Gets the identifier of the type.
        /// </summary>
        OpcNodeId TypeId { get; }

        /// <summary>
        /// Gets the .NET type that stands for the type.
        /// </summary>
        Type UnderlyingType { get; }

        /// <summary>
        /// Gets the element type of an array type, or <c>null</c>.
        /// </summary>
        IOpcDataTypeInfo GetElementType();

        /// <summary>
        /// Gets the rank of an array type.
        /// </summary>
        int GetArrayRank();

        /// <summary>
        /// Gets the field of the name specified, or <c>null</c>.
        /// </summary>
        IOpcDataFieldInfo GetField(string name);

        /// <summary>
        /// Gets the fields of the type.
        /// </summary>
        IOpcDataFieldInfo[] GetFields();

        /// <summary>
        /// Gets the array type of the type.
        /// </summary>
        IOpcDataTypeInfo MakeArrayType();

        /// <summary>
        /// Gets the array type of the rank specified of the type.
        /// </summary>
        IOpcDataTypeInfo MakeArrayType(int rank);
    }
}
