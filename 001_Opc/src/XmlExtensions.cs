/*
 * Reads XML attribute or element text and converts it to T, returning the supplied default when
 * the element, attribute or text is absent. Apart from undefined enum names, text that does not
 * convert throws from the conversion call.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

internal static class XmlExtensions {
    public static T GetAttributeValue<T>(this XElement element, XName name, T defaultValue) {
        if (element == null) {
            return defaultValue;
        }

        XAttribute attribute = element.Attribute(name);

        if (attribute == null) {
            return defaultValue;
        }

        string value = attribute.Value;

        if (value == null) {
            return defaultValue;
        }

        return GetTypedValue(value, defaultValue);
    }

    public static T GetElementValue<T>(this XElement element, T defaultValue) {
        if (element == null) {
            return defaultValue;
        }

        string value = element.Value;

        if (value == null) {
            return defaultValue;
        }

        return GetTypedValue(value, defaultValue);
    }

    private static T GetTypedValue<T>(string value, T defaultValue) {
        // Nullable targets convert to their underlying type, so int? reads "5" as 5.
        Type targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);

        if (targetType == typeof(String)) {
            // Strings come back trimmed; every other target type gets the raw text.
            return (T)(Object)value.Trim();
        }
        if (targetType.IsEnum) {
            // IsDefined checks names case-sensitively, so only an exact member name converts.
            // Numeric text or a differently cased name returns the default.
            if (Enum.IsDefined(targetType, value)) {
                return (T)Enum.Parse(targetType, value, true);
            }
            return defaultValue;
        }
        if (targetType == typeof(Guid)) {
            return (T)(Object)new Guid(value);
        }
        return (T)Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
    }
}
