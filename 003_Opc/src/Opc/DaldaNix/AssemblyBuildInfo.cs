/*
 * Exposes static build metadata properties, a nullable date, a nullable number, a string and a
 * Boolean, that only this class can assign; the private constructor blocks instances.
 */
using System;

namespace Opc.DaldaNix
{
    internal class AssemblyBuildInfo
    {
        static AssemblyBuildInfo()
        {
        }

        private AssemblyBuildInfo()
        {
        }

        public static DateTime? BuildDate
        {
            get;
            private set;
        }

        public static Int32? BuildNumber
        {
            get;
            private set;
        }

        public static String BuildId
        {
            get;
            private set;
        }

        public static Boolean HasBuildInfo
        {
            get;
            private set;
        }
    }
}
