using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using Opc.Ua;
using Opc.DaldaNix;

internal static partial class ValueConversions
{
    public static object AsObject<T>(this T value)
    {
        bool resolveFailed;
        return value.AsObjectChecked<T>(out resolveFailed);
    }

    public static object AsType<T>(this T value, Type expectedType)
    {
        bool resolveFailed;
        return value.AsTypeChecked<T>(expectedType, out resolveFailed);
    }

    public static TExpected As<T, TExpected>(this T value)
    {
        object builtInValue = value.AsType<T>(typeof(TExpected));
        if (builtInValue is TExpected)
        {
            return (TExpected)builtInValue;
        }

        return default(TExpected);
    }

    public static object AsObjectChecked<T>(this T value, out bool resolveFailed)
    {
        return value.AsWithOptionsChecked<T>(default(ServiceKind?), out resolveFailed);
    }

    public static object AsTypeChecked<T>(this T value, Type expectedType, out bool resolveFailed)
    {
        return value.AsTypeWithOptionsChecked<T>(expectedType, default(ServiceKind?), out resolveFailed);
    }

    public static TExpected AsChecked<T, TExpected>(this T value, out bool resolveFailed)
    {
        object builtInValue = value.AsTypeChecked<T>(typeof(TExpected), out resolveFailed);
        if (builtInValue is TExpected)
        {
            return (TExpected)builtInValue;
        }

        return default(TExpected);
    }

    public static object AsWithOptions<T>(this T value, ServiceKind? backupFormatToUse)
    {
        bool resolveFailed;
        return value.AsWithOptionsChecked<T>(backupFormatToUse, out resolveFailed);
    }

    public static object AsTypeWithOptions<T>(this T value, Type expectedType, ServiceKind? backupFormatToUse)
    {
        bool resolveFailed;
        return value.AsTypeWithOptionsChecked<T>(expectedType, backupFormatToUse, out resolveFailed);
    }

    public static object AsFromTypeInfo<T>(this T bodyValue, Opc.Ua.TypeInfo typeDescription)
    {
        return bodyValue.AsFromTypeInfoWithOptions<T>(typeDescription, default(ServiceKind?));
    }

    public static object AsFromTypeInfoWithOptions<T>(this T data, Opc.Ua.TypeInfo typeDescription, ServiceKind? unknownFormatToUse)
    {
        Type type = null;
        if (typeDescription != null)
        {
            BuiltInType builtInType = typeDescription.BuiltInType;
            if (builtInType == BuiltInType.ByteString)
            {
                type = typeof(Opc.DaldaNix.ByteString);
            }

            if (typeDescription.ValueRank == ValueRanks.OneDimension)
            {
                type = type?.MakeArrayType();
            }
        }

        bool resolveFailed;
        return data.AsTypeWithOptionsChecked<T>(type, unknownFormatToUse, out resolveFailed);
    }

    public static TExpected AsWithOptionsOf<T, TExpected>(this T bodyValue, ServiceKind? unknownFormatToUse)
    {
        object builtInValue = bodyValue.AsTypeWithOptions<T>(typeof(TExpected), unknownFormatToUse);
        if (builtInValue is TExpected)
        {
            return (TExpected)builtInValue;
        }

        return default(TExpected);
    }

    public static object AsWithOptionsChecked<T>(this T value, ServiceKind? backupFormatToUse, out bool resolveFailed)
    {
        return value.AsTypeWithOptionsChecked<T>(null, backupFormatToUse, out resolveFailed);
    }

    public static TExpected AsCheckedWithOptions<T, TExpected>(this T value, ServiceKind? backupFormatToUse, out bool resolveFailed)
    {
        object builtInValue = value.AsTypeWithOptionsChecked<T>(typeof(TExpected), backupFormatToUse, out resolveFailed);
        if (builtInValue is TExpected)
        {
            return (TExpected)builtInValue;
        }

        return default(TExpected);
    }

    public static object AsValue<T>(this T value)
    {
        bool resolveFailed;
        return value.AsValueChecked<T>(out resolveFailed);
    }

    public static object AsTypeValue<T>(this T value, Type expectedType)
    {
        bool resolveFailed;
        return value.AsTypeValueChecked<T>(expectedType, out resolveFailed);
    }

    public static TExpected AsValueOf<T, TExpected>(this T value)
    {
        object extensionValue = value.AsTypeValue<T>(typeof(TExpected));
        if (extensionValue is TExpected)
        {
            return (TExpected)extensionValue;
        }

        return default(TExpected);
    }

    public static object AsValueChecked<T>(this T value, out bool resolveFailed)
    {
        return value.AsTypeValueChecked<T>(null, out resolveFailed);
    }

    public static object AsCheckedOf<T, TExpected>(this T value, out bool resolveFailed)
    {
        object extensionValue = value.AsTypeValueChecked<T>(typeof(TExpected), out resolveFailed);
        if (extensionValue is TExpected)
        {
            return (TExpected)extensionValue;
        }

        return null;
    }

    public static Type GetRuntimeType<T>(this T value)
    {
        Type type = value?.GetType();
        if (type == null)
        {
            type = typeof(T);
        }

        return type;
    }

    public static Type GetContainedType<T>(this T value)
    {
        Type type = value.GetRuntimeType<T>();
        if (typeof(Type).IsAssignableFrom(type))
        {
            Type typeValue = (Type)(object)value;
            if (typeValue == null)
            {
                return null;
            }

            return UaTypeConverter.UnwrapElementType(typeValue);
        }

        return UaTypeConverter.UnwrapElementType(type);
    }

    public static Type GetContainerElementType<T>(this T value)
    {
        Type type = value.GetContainedType<T>();
        Type elementType = type != null ? UaTypeConverter.GetInterfaceTypeArgument(type, typeof(IOpcContainer<>)) : null;
        if (elementType == null)
        {
            elementType = type;
        }

        return elementType;
    }

    public static bool IsContainer<T>(this T value)
    {
        Type type = value.GetContainedType<T>();
        if (type == null)
        {
            return false;
        }

        return UaTypeConverter.ImplementsInterface(type, typeof(IOpcContainer)) || UaTypeConverter.ImplementsInterface(type, typeof(IOpcContainer<>));
    }

    public static bool IsPrimitiveType<T>(this T value)
    {
        return UaTypeConverter.IsCustomStructure(value.GetRuntimeType<T>());
    }

    public static bool TryGetType<T>(this T value, out Type valueType)
    {
        return UaTypeConverter.IsCustomStructure(value.GetRuntimeType<T>(), out valueType);
    }

    public static bool TryGetTypeWithFlag<T>(this T value, out Type valueType, out bool isNestedArray)
    {
        return UaTypeConverter.IsCustomStructure(value.GetRuntimeType<T>(), out valueType, out isNestedArray);
    }

    public static bool TryGetTypeWithFlags<T>(this T value, out Type valueType, out bool isNestedArray, out bool isMultiDimensional)
    {
        return UaTypeConverter.IsCustomStructure(value.GetRuntimeType<T>(), out valueType, out isNestedArray, out isMultiDimensional);
    }

    public static bool IsArrayType<T>(this T value)
    {
        return UaTypeConverter.IsBuiltInType(value.GetRuntimeType<T>());
    }

    public static bool TryGetArrayType<T>(this T value, out Type valueType)
    {
        return UaTypeConverter.IsBuiltInType(value.GetRuntimeType<T>(), out valueType);
    }

    public static bool TryGetArrayTypeWithFlag<T>(this T value, out Type valueType, out bool isNestedArray)
    {
        return UaTypeConverter.IsBuiltInType(value.GetRuntimeType<T>(), out valueType, out isNestedArray);
    }

    public static bool TryGetArrayTypeWithFlags<T>(this T value, out Type valueType, out bool isNestedArray, out bool isMultiDimensional)
    {
        return UaTypeConverter.IsBuiltInType(value.GetRuntimeType<T>(), out valueType, out isNestedArray, out isMultiDimensional);
    }

    public static bool TryGetContainerType<T>(this T value, out Type expectedValueType)
    {
        Type type = value.GetContainedType<T>();
        Type containerType;
        if (type == null)
        {
            containerType = null;
        }
        else
        {
            containerType = UaTypeConverter.GetInterfaceTypeArgument(type, typeof(IOpcContainer<>));
        }

        expectedValueType = containerType;
        return expectedValueType != null;
    }
}

[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class ResourceStrings2
{
    private static ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal ResourceStrings2()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new ResourceManager(ResourceStringCache.Lookup(414894749), typeof(ResourceStrings2).Assembly);
        }

        return resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static string GetText01()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414901197), resourceCulture);
    }

    internal static string GetText02()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414901231), resourceCulture);
    }

    internal static string GetText03()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414902927), resourceCulture);
    }

    internal static string GetText04()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414902958), resourceCulture);
    }

    internal static string GetText05()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414902881), resourceCulture);
    }

    internal static string GetText06()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414903412), resourceCulture);
    }

    internal static string GetText07()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414904318), resourceCulture);
    }

    internal static string GetText08()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414904219), resourceCulture);
    }

    internal static string GetText09()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414905837), resourceCulture);
    }

    internal static string GetText10()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414905668), resourceCulture);
    }
}

internal sealed class AnsiConsole
{
    private readonly bool ansiEnabled;

    public AnsiConsole(bool enableANSI = true)
    {
        ansiEnabled = enableANSI;
    }

    public static void EnableVirtualTerminal(bool useStandardError)
    {
        int stdHandleId;
        if (!useStandardError)
        {
            stdHandleId = -11;
        }
        else
        {
            stdHandleId = -12;
        }

        IntPtr std = NativeConsole.GetStdHandle(stdHandleId);
        if (std == new IntPtr(-1))
        {
            throw new Win32Exception();
        }

        if (!NativeConsole.GetConsoleMode(std, out uint mode))
        {
            throw new Win32Exception();
        }

        mode |= 4u;
        if (!NativeConsole.SetConsoleMode(std, mode))
        {
            throw new Win32Exception();
        }
    }

    public string BuildSgrSequence(AnsiColor[] ps)
    {
        if (!ansiEnabled || ps == null || ps.Length == 0)
        {
            return string.Empty;
        }

        StringBuilder stringBuilder = new StringBuilder(ResourceStringCache.Lookup(414883931));
        for (int i = 0; i < ps.Length; i++)
        {
            if (i > 0)
            {
                stringBuilder.Append(';');
            }

            stringBuilder.Append(((int)ps[i]).ToString(CultureInfo.InvariantCulture));
        }

        stringBuilder.Append('m');
        return stringBuilder.ToString();
    }

    public string BuildRgbSequence(byte red, byte green, byte blue, bool isFore)
    {
        if (!ansiEnabled)
        {
            return string.Empty;
        }

        return ResourceStringCache.Lookup(414883931) + (isFore ? ResourceStringCache.Lookup(414883913) : ResourceStringCache.Lookup(414883920)) + ResourceStringCache.Lookup(414883910) + ((int)red).ToString(CultureInfo.InvariantCulture) + ResourceStringCache.Lookup(414883964) + ((int)green).ToString(CultureInfo.InvariantCulture) + ResourceStringCache.Lookup(414883964) + ((int)blue).ToString(CultureInfo.InvariantCulture) + ResourceStringCache.Lookup(414883956);
    }

    public string CursorVisibility(bool visible)
    {
        if (!ansiEnabled)
        {
            return string.Empty;
        }

        if (!visible)
        {
            return ResourceStringCache.Lookup(414883948);
        }

        return ResourceStringCache.Lookup(414883865);
    }

    public string AlternateScreenBuffer(bool enabled)
    {
        if (!ansiEnabled)
        {
            return string.Empty;
        }

        return ResourceStringCache.Lookup(414883850) + (enabled ? ResourceStringCache.Lookup(414883900) : ResourceStringCache.Lookup(414883844));
    }

    public string CursorPosition(int y, int x)
    {
        if (!ansiEnabled)
        {
            return string.Empty;
        }

        return ResourceStringCache.Lookup(414883931) + (y + 1).ToString(CultureInfo.InvariantCulture) + ResourceStringCache.Lookup(414883964) + (x + 1).ToString(CultureInfo.InvariantCulture) + ResourceStringCache.Lookup(414883892);
    }

    private sealed class NativeConsole
    {
        [DllImport("kernel32.dll", EntryPoint = "GetStdHandle", SetLastError = true)]
        public static extern IntPtr GetStdHandle(int handle);

        [DllImport("kernel32.dll", EntryPoint = "GetConsoleMode", SetLastError = true)]
        public static extern bool GetConsoleMode(IntPtr handle, out uint mode);

        [DllImport("kernel32.dll", EntryPoint = "SetConsoleMode", SetLastError = true)]
        public static extern bool SetConsoleMode(IntPtr handle, uint mode);
    }
}

internal static class ArrayHelpers
{
    internal static StringBuilder AppendTail(StringBuilder sb, string value, int count)
    {
        return sb.Append(value, count, value.Length - count);
    }

    internal static T FirstElementOrDefault<T>(T[] array)
    {
        if (array == null)
        {
            throw new ArgumentNullException();
        }

        if (array.Length != 0)
        {
            return array[0];
        }

        return default(T);
    }
}

internal static class OpcAttributeExtensions
{
    public static IEnumerable<OpcAttribute> AsEnumerable(this OpcAttributes attributes)
    {
        foreach (OpcAttribute attribute in attributes.GetAttributeValues())
        {
            if (attribute != null)
            {
                yield return attribute;
            }
        }
    }
}

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class MessageStrings
{
    private static ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal MessageStrings()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new ResourceManager(ResourceStringCache.Lookup(414894668), typeof(MessageStrings).Assembly);
        }

        return resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static string GetText01()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414902102), resourceCulture);
    }

    internal static string GetText02()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414902346), resourceCulture);
    }

    internal static string GetText03()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414902958), resourceCulture);
    }

    internal static string GetText04()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414904274), resourceCulture);
    }

    internal static string GetText05()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414904318), resourceCulture);
    }

    internal static string GetText06()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414904219), resourceCulture);
    }

    internal static string GetText07()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414904525), resourceCulture);
    }

    internal static string GetText08()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414904343), resourceCulture);
    }

    internal static string GetText09()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414905226), resourceCulture);
    }

    internal static string GetText10()
    {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414905668), resourceCulture);
    }
}

internal static class OpcContainerExtensions
{
    [DebuggerStepThrough]
    public static T ContentOrDefault<T>(this IOpcContainer<T> container)
    {
        if (container == null || container.Content == null)
        {
            return default(T);
        }

        return container.Content;
    }

    [DebuggerStepThrough]
    public static object ContentOrDefault(this IOpcContainer container)
    {
        if (container == null)
        {
            return null;
        }

        return container.Content;
    }

    [DebuggerStepThrough]
    public static T ContentAs<T>(this IOpcContainer container)
    {
        object content = container?.Content;
        if (content is T)
        {
            return (T)content;
        }

        return default(T);
    }

    [DebuggerStepThrough]
    public static T NodeContent<T>(this IStateHolder<T> contents) where T : NodeState
    {
        return ContentOrDefault<T>(contents);
    }

    [DebuggerStepThrough]
    public static NodeState NodeStateContent(this IStateHolder<NodeState> contents)
    {
        return ContentOrDefault<NodeState>(contents);
    }
}
