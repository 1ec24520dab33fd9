using System;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The conversions the other overloads of the class end in; they convert as
    /// <see cref="ValueConversions"/> does.
    /// </summary>
    internal static partial class ObjectExtensions
    {
        #region Public Methods

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object of the expected type.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <param name="expectedType">The expected type of the object, or null for the default one.</param>
        /// <param name="serviceType">The service type of the caller's context.</param>
        /// <param name="isDaldaNixObject">Determines if the value was an <c>DALDANIX</c> object already.</param>
        public static object AsDaldaNixObject<T>(this T value, Type expectedType, OpcServiceType? serviceType, out Boolean isDaldaNixObject)
        {
            isDaldaNixObject = value.IsDaldaNixObject();

            ServiceKind? serviceKind = null;
            if (serviceType != null && Enum.TryParse(serviceType.Value.ToString(), out ServiceKind kind))
            {
                serviceKind = kind;
            }

            return value.AsTypeWithOptionsChecked(expectedType, serviceKind, out _);
        }

        /// <summary>
        /// Converts the specified object to an <c>UA</c> object.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <param name="expectedType">The expected type of the object, or null for the default one.</param>
        /// <param name="isUaObject">Determines if the value was an <c>UA</c> object already.</param>
        public static object AsUaObject<T>(this T value, Type expectedType, out Boolean isUaObject)
        {
            isUaObject = value.IsUaObject();
            return value.AsTypeValueChecked(expectedType, out _);
        }

        #endregion
    }
}
