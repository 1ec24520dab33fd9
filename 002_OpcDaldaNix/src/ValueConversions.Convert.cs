using System;
using Opc.Ua;
using Opc.DaldaNix;

/// <summary>
/// The conversions the other methods of the class end in: a value of the OPC UA stack becomes the
/// SDK type that <see cref="TypeExtensions.AsDaldaNixType(Type)"/> names for its type (NodeId and
/// ExpandedNodeId an OpcNodeId, QualifiedName an OpcName, LocalizedText an OpcText, StatusCode an
/// OpcStatus, DataValue an OpcValue, Uuid a Guid, arrays element by element), and an SDK value
/// becomes the stack value its container holds (a value of a registered data type its
/// encodeable wrapper).
/// </summary>
internal static partial class ValueConversions
{
    #region Methods

    /// <summary>
    /// Converts the value to its form in the SDK, as a value of the expected type when one is
    /// given, in the context of the service specified.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="expectedType">The expected type, or null for the default one.</param>
    /// <param name="serviceKind">The service the value comes from, or null.</param>
    /// <param name="resolveFailed">Set when the result is not of the expected type.</param>
    public static object AsTypeWithOptionsChecked<T>(this T value, Type expectedType, ServiceKind? serviceKind, out bool resolveFailed)
    {
        object item = value;

        if (item is Variant variant)
        {
            item = variant.Value;
        }

        object result = ValueConversions.ToSdkValue(item, expectedType, serviceKind);
        resolveFailed = result != null && expectedType != null && !expectedType.IsInstanceOfType(result);

        return result;
    }

    /// <summary>
    /// Converts the value to its form in the OPC UA stack, as a value of the expected type when
    /// one is given.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="expectedType">The expected type, or null for the default one.</param>
    /// <param name="resolveFailed">Set when the result is not of the expected type.</param>
    public static object AsTypeValueChecked<T>(this T value, Type expectedType, out bool resolveFailed)
    {
        object result = ValueConversions.ToStackValue(value, expectedType);
        resolveFailed = result != null && expectedType != null && !expectedType.IsInstanceOfType(result);

        return result;
    }

    /// <summary>
    /// Determines whether the value is an object of the OPC UA stack (named so by its caller).
    /// </summary>
    public static bool u<T>(this T value)
    {
        return value.IsUaObject();
    }

    private static object ToSdkValue(object item, Type expectedType, ServiceKind? serviceKind)
    {
        if (item == null || (expectedType != null && expectedType.IsInstanceOfType(item)))
        {
            return item;
        }

        if (expectedType != null && !(item is Array))
        {
            Type targetType = Nullable.GetUnderlyingType(expectedType) ?? expectedType;

            if (targetType.IsEnum && item.GetType().IsPrimitive)
            {
                return Enum.ToObject(targetType, item);
            }
        }

        switch (item)
        {
            case Variant variant:
                return ValueConversions.ToSdkValue(variant.Value, expectedType, serviceKind);
            case NodeId nodeId:
                return new OpcNodeId(nodeId);
            case ExpandedNodeId expandedNodeId:
                return new OpcNodeId(expandedNodeId);
            case QualifiedName name:
                return new OpcName(name);
            case LocalizedText text:
                return new OpcText(text);
            case StatusCode statusCode:
                return new OpcStatus(statusCode, serviceKind);
            case DataValue dataValue:
                return new OpcValue(dataValue, serviceKind);
            case Uuid uuid:
                return (Guid)uuid;
            case Argument argument:
                return new OpcArgument(argument);
            case ExtensionObject[] extensions when extensions.Length > 0 && Array.TrueForAll(extensions, extension => extension?.Body is Argument):
                return ValueConversions.ConvertArray(extensions, typeof(OpcArgument), serviceKind, true);
            case Matrix matrix:
                return ValueConversions.ConvertArray(matrix.ToArray(), typeof(object), serviceKind, true);
            case ExtensionObject extension:
                return (extension.Body == null || extension.Body is byte[] || extension.Body is System.Xml.XmlElement)
                    ? extension
                    : ValueConversions.ToSdkValue(extension.Body, expectedType, serviceKind);
            case OpcData.IValueHolder holder:
                return holder.Value;
            case byte[] bytes:
                return expectedType == typeof(Opc.DaldaNix.ByteString) ? new Opc.DaldaNix.ByteString(bytes) : bytes;
            case Array array:
                Type elementType = expectedType?.IsArray == true
                    ? expectedType.GetElementType()
                    : array.GetType().GetElementType().AsDaldaNixType();
                return ValueConversions.ConvertArray(array, elementType, serviceKind, true);
        }

        return item;
    }

    private static object ToStackValue(object item, Type expectedType)
    {
        if (item == null || (expectedType != null && expectedType.IsInstanceOfType(item)))
        {
            return item;
        }

        switch (item)
        {
            case OpcNodeId nodeId:
                return (expectedType == typeof(ExpandedNodeId))
                    ? (object)((IOpcContainer<ExpandedNodeId>)nodeId).Content
                    : ((IOpcContainer<NodeId>)nodeId).Content;
            case IOpcContainer container:
                return container.Content;
            case Guid guid:
                return new Uuid(guid);
            case Array array when !(array is byte[]):
                Type elementType = expectedType?.IsArray == true
                    ? expectedType.GetElementType()
                    : array.GetType().GetElementType().AsUaType();
                return ValueConversions.ConvertArray(array, elementType, null, false);
        }

        // A value of a registered data type (other than an enum) is carried by its encodeable wrapper.
        return !item.GetType().IsEnum && OpcData.IsDataType(item.GetType()) ? OpcData.Wrap(item, item.GetType()) : item;
    }

    /// <summary>
    /// Converts each element of the array and stores it in an array of the same shape.
    /// </summary>
    private static Array ConvertArray(Array array, Type elementType, ServiceKind? serviceKind, bool toSdk)
    {
        int[] lengths = new int[array.Rank];

        for (int dimension = 0; dimension < lengths.Length; dimension++)
        {
            lengths[dimension] = array.GetLength(dimension);
        }

        var result = Array.CreateInstance(elementType ?? typeof(object), lengths);
        int[] indices = new int[lengths.Length];

        for (int index = 0; index < array.Length; index++)
        {
            for (int dimension = lengths.Length - 1, rest = index; dimension >= 0; dimension--)
            {
                indices[dimension] = rest % lengths[dimension];
                rest /= lengths[dimension];
            }

            object element = array.GetValue(indices);
            element = toSdk
                ? ValueConversions.ToSdkValue(element, elementType, serviceKind)
                : ValueConversions.ToStackValue(element, elementType);

            result.SetValue(element, indices);
        }

        return result;
    }

    #endregion
}
