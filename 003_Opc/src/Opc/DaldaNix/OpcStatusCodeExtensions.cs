using System;
using System.Resources;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Good, bad and uncertain checks and resource descriptions for status codes, all delegated to
    /// the stack's bit tests.
    /// </summary>
    public static class OpcStatusCodeExtensions
    {
        private static ResourceManager GetResourceManager()
        {
            return OpcStatusCodeResources.GetResourceManager();
        }

        /// <summary>
        /// Determines whether the specified value indicates a failure.
        /// Therefore, it is invalid or unavailable.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the value is a failure; otherwise,  <see langword="false" />.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsBad(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsBad((uint)value);
        }

        /// <summary>
        /// Determines whether the specified value indicates a success.
        /// Therefore, it is valid and available.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the value is a success; otherwise,  <see langword="false" />.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsGood(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsGood((uint)value);
        }

        /// <summary>
        /// Determines whether the specified value indicates an uncertain state.
        /// Therefore, it is neither clearly valid (good) nor invalid (bad).
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the value is uncertain; otherwise,  <see langword="false" />.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsUncertain(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsUncertain((uint)value);
        }

        /// <summary>
        /// Determines whether the specified value does not indicate a failure.
        /// Therefore, it could be an uncertain state or a success state.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the value is not a failure; otherwise,  <see langword="false" />.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsNotBad(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsNotBad((uint)value);
        }

        /// <summary>
        /// Determines whether the specified value does not indicate a success.
        /// Therefore, it could be an uncertain state or a failed state.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the value is not a success; otherwise,  <see langword="false" />.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsNotGood(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsNotGood((uint)value);
        }

        /// <summary>
        /// Determines whether the specified value does not indicate an uncertain state.
        /// Therefore, it could be a success state or a failed state.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the value is not uncertain; otherwise,  <see langword="false" />.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsNotUncertain(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsNotUncertain((uint)value);
        }
        
        /// <summary>
        /// Gets the descriptions about standard OPC status code values.
        /// </summary>
        /// <param name="value">The OPC status code value.</param>
        internal static string GetDescription(this OpcStatusCode value)
        {
            return GetDescription(value, GetResourceManager());
        }

        /// <summary>
        /// Gets the descriptions about standard OPC status code values.
        /// </summary>
        /// <param name="value">The OPC status code value.</param>
        internal static string GetDescription(this OpcStatusCode value, ResourceManager resources)
        {
            string description = null;

            // Only named codes get a description; any other value returns null without touching
            // the resources.
            if (Enum.IsDefined(typeof(OpcStatusCode), value))
            {
                var name = Enum.GetName(typeof(OpcStatusCode), value);
                description = GetResourceDescription(name, resources);

                // Falls back to the built-in resources only when a different manager was passed,
                // so the same lookup is never done twice.
                if (description == null && !ReferenceEquals(resources, GetResourceManager()))
                {
                    description = GetResourceDescription(name, GetResourceManager());
                }
            }

            return description;
        }

        private static string GetResourceDescription(string name, ResourceManager resources)
        {
            // A missing, blank or whitespace-only entry counts as no description.
            var description = resources.GetString(name)?.Trim();
            return (string.IsNullOrEmpty(description)) ? null : description;
        }

        internal static string GetDescription(this Opc.Ua.StatusCode value)
        {
            // Only the Code bits are used, so flag bits do not affect the lookup.
            return GetDescription((OpcStatusCode)value.Code);
        }

        internal static bool IsBadStatus(this Opc.Ua.StatusCode value)
        {
            return Opc.Ua.StatusCode.IsBad(value);
        }

        internal static bool IsGoodStatus(this Opc.Ua.StatusCode value)
        {
            return Opc.Ua.StatusCode.IsGood(value);
        }

        internal static bool IsUncertainStatus(this Opc.Ua.StatusCode value)
        {
            return Opc.Ua.StatusCode.IsUncertain(value);
        }

        internal static bool IsNotBadStatus(this Opc.Ua.StatusCode value)
        {
            return Opc.Ua.StatusCode.IsNotBad(value);
        }

        internal static bool IsNotGoodStatus(this Opc.Ua.StatusCode value)
        {
            return Opc.Ua.StatusCode.IsNotGood(value);
        }

        internal static bool IsNotUncertainStatus(this Opc.Ua.StatusCode value)
        {
            return Opc.Ua.StatusCode.IsNotUncertain(value);
        }
    }
}
