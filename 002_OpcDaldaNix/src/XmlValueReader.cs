/*
 * Reads XML attribute or element text and converts it to T, returning the caller's default when
 * the element, attribute or value is missing. Both public readers pass the text to GetTypedValue,
 * which picks a conversion by T's underlying type.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

internal static class XmlValueReader
{
    public static T GetAttributeValue<T>(this XElement element, XName name, T defaultValue)
    {
        if (element == null) {
            return defaultValue;
        }

        var attribute = element.Attribute(name);

        if (attribute == null) {
            return defaultValue;
        }

        var value = attribute.Value;

        if (value == null) {
            return defaultValue;
        }

        return GetTypedValue(value, defaultValue);
    }

    public static T GetElementValue<T>(this XElement element, T defaultValue)
    {
        if (element == null) {
            return defaultValue;
        }

        var value = element.Value;

        if (value == null) {
            return defaultValue;
        }

        return GetTypedValue(value, defaultValue);
    }

    private static T GetTypedValue<T>(string value, T defaultValue)
    {
        // Nullable types convert through their underlying type, so "42" read as int? becomes 42.
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);

        if (type == typeof(string)) {
            return (T)(object)StringExtensions.TrimOrEmpty(value);
        }

        if (type.IsEnum) {
            // Text that Enum.IsDefined rejects yields defaultValue instead of throwing.
            return Enum.IsDefined(type, value)
                ? (T)Enum.Parse(type, value, true)
                : defaultValue;
        }

        if (type == typeof(Guid)) {
            // Unlike the enum case, malformed Guid text throws rather than returning defaultValue,
            // and so does a failed Convert.ChangeType.
            return (T)(object)new Guid(value);
        }

        return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
