using System;
using System.Resources;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Good, bad and uncertain checks for library enum values and stack status codes, plus
    /// resource-based descriptions of status codes.
    /// </summary>
    public static class OpcStatusCodeExtensions
    {
        /// <summary>
        /// Gets a value indicating whether the status code indicates a bad condition.
        /// </summary>
        /// <param name="value">The status code to probe for the condition.</param>
        /// <returns>
        /// <code>true</code> if the <see cref="OpcStatusCode"/> indicates a bad condition, <code>false</code> otherwise.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsBad(this OpcStatusCode value)
        {
            // The cast through uint gives the matching stack status code directly, so enum values
            // must hold the raw 32-bit code.
            return Opc.Ua.StatusCode.IsBad((Opc.Ua.StatusCode)(uint)value);
        }

        /// <summary>
        /// Gets a value indicating whether the status code indicates a good condition.
        /// </summary>
        /// <param name="value">The status code to probe for the condition.</param>
        /// <returns>
        /// <code>true</code> if the <see cref="OpcStatusCode"/> indicates a good condition, <code>false</code> otherwise.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsGood(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsGood((Opc.Ua.StatusCode)(uint)value);
        }

        /// <summary>
        /// Gets a value indicating whether the status code indicates an uncertain condition.
        /// </summary>
        /// <param name="value">The status code to probe for the condition.</param>
        /// <returns>
        /// <code>true</code> if the <see cref="OpcStatusCode"/> indicates an uncertain condition, <code>false</code> otherwise.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsUncertain(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsUncertain((Opc.Ua.StatusCode)(uint)value);
        }

        /// <summary>
        /// Gets a value indicating whether the status code DOES NOT indicate a bad condition.
        /// </summary>
        /// <param name="value">The status code to probe for the condition.</param>
        /// <returns>
        /// <code>true</code> if the <see cref="OpcStatusCode"/> DOES NOT indicates a bad condition, <code>false</code> otherwise.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsNotBad(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsNotBad((Opc.Ua.StatusCode)(uint)value);
        }

        /// <summary>
        /// Gets a value indicating whether the status code DOES NOT indicate a good condition.
        /// </summary>
        /// <param name="value">The status code to probe for the condition.</param>
        /// <returns>
        /// <code>true</code> if the <see cref="OpcStatusCode"/> DOES NOT indicates a good condition, <code>false</code> otherwise.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsNotGood(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsNotGood((Opc.Ua.StatusCode)(uint)value);
        }

        /// <summary>
        /// Gets a value indicating whether the status code DOES NOT indicate an uncertain condition.
        /// </summary>
        /// <param name="value">The status code to probe for the condition.</param>
        /// <returns>
        /// <code>true</code> if the <see cref="OpcStatusCode"/> DOES NOT indicates an uncertain condition, <code>false</code> otherwise.
        /// </returns>
        [CLSCompliant(false)]
        public static bool IsNotUncertain(this OpcStatusCode value)
        {
            return Opc.Ua.StatusCode.IsNotUncertain((Opc.Ua.StatusCode)(uint)value);
        }

        private static ResourceManager GetResourceManager()
        {
            return Strings.ResourceManager;
        }

        /// <summary>
        /// Looks up text in the library's own string resources.
        /// </summary>
        internal static string GetDescription(this OpcStatusCode code)
        {
            return GetDescription(code, GetResourceManager());
        }

        internal static string GetDescription(this OpcStatusCode code, ResourceManager resourceManager)
        {
            string description = null;

            // Only declared enum members get a description. Any other value, for example one with
            // extra bits set, returns null without a resource lookup.
            if (Enum.IsDefined(typeof(OpcStatusCode), code))
            {
                var errorName = Enum.GetName(typeof(OpcStatusCode), code);

                // First, try to resolve description via given resource manager.
                description = ResolveStatusCodeDescription(errorName, resourceManager);

                // ResolveStatusCodeDescription returns null if error name cannot be found in resource file.
                if (description == null && resourceManager != GetResourceManager())
                {
                    // Retry to resolve description via default resource manager.
                    description = ResolveStatusCodeDescription(errorName, GetResourceManager());
                }
            }

            // Null means no manager had usable text for the code.
            return description;
        }

        internal static string GetDescription(this Opc.Ua.StatusCode content)
        {
            // The whole code is cast, so a code whose value is not a declared member yields null.
            return GetDescription((OpcStatusCode)content.Code);
        }

        internal static bool IsBadStatus(this Opc.Ua.StatusCode content)
        {
            return Opc.Ua.StatusCode.IsBad(content);
        }

        internal static bool IsGoodStatus(this Opc.Ua.StatusCode content)
        {
            return Opc.Ua.StatusCode.IsGood(content);
        }

        internal static bool IsUncertainStatus(this Opc.Ua.StatusCode content)
        {
            return Opc.Ua.StatusCode.IsUncertain(content);
        }

        internal static bool IsNotBadStatus(this Opc.Ua.StatusCode content)
        {
            return Opc.Ua.StatusCode.IsNotBad(content);
        }

        internal static bool IsNotGoodStatus(this Opc.Ua.StatusCode content)
        {
            return Opc.Ua.StatusCode.IsNotGood(content);
        }

        internal static bool IsNotUncertainStatus(this Opc.Ua.StatusCode content)
        {
            return Opc.Ua.StatusCode.IsNotUncertain(content);
        }

        private static string ResolveStatusCodeDescription(string errorName, ResourceManager resourceManager)
        {
            // A missing entry and an empty or whitespace-only entry both become null, which lets
            // the caller fall back to the default resources.
            var statusDescription = resourceManager.GetString(errorName)?.Trim();

            if (String.IsNullOrEmpty(statusDescription))
            {
                statusDescription = null;
            }

            return statusDescription;
        }
    }
}
