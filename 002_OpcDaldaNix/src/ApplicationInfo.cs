using System;
using System.Reflection;

namespace Opc.DaldaNix
{
    // Used to describe an OPC UA application.
    internal sealed class ApplicationInfo
    {
        #region Static Methods

        // Creates a set of application information for the current application.
        public static ApplicationInfo CreateFromEntryAssembly()
        {
            var info = new ApplicationInfo();

            // GetEntryAssembly can return null when no managed entry point exists, which would
            // throw on the next call.
            Assembly assembly = Assembly.GetEntryAssembly();
            AssemblyProductAttribute product = assembly.GetCustomAttribute<AssemblyProductAttribute>();
            // Keeps the current product name when the assembly has no product attribute or its
            // value is null.
            info.ProductName = product?.Product ?? info.ProductName;

            AssemblyFileVersionAttribute fileVersion = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();

            // Empty or absent file versions leave Version unset instead of throwing.
            if (fileVersion != null && !string.IsNullOrEmpty(fileVersion.Version))
            {
                // The Version constructor throws on text that is not two to four numeric parts,
                // such as "1.0-beta".
                info.Version = new Version(fileVersion.Version);
            }

            // Only ProductName and Version are taken from the assembly; every other property keeps
            // its default.
            return info;
        }

        #endregion

        #region Instance Fields

        // Holds the application configuration.
        private ApplicationConfig context;

        // Holds the name of the application.
        private string productName;

        // Holds the description of the application.
        private string description;

        // Holds the log level of the application.
        private LogLevel logLevel;

        // Holds the homepage of the application.
        private Uri homepage;

        // Holds the license URL of the application.
        private Uri licenseUrl;

        // Holds the version of the software application.
        private Version version;

        #endregion

        #region Constructors

        public ApplicationInfo()
        {
        }

        #endregion

        #region Properties

        // Gets or sets the configuration of the application.
        public ApplicationConfig Context
        {
            get => this.context;
            set => this.context = value;
        }

        // Gets or sets the name of the application.
        public string ProductName
        {
            get => this.productName;
            set => this.productName = value;
        }

        // Gets or sets a localized description of the application.
        public string Description
        {
            get => this.description;
            set => this.description = value;
        }

        // Gets or sets the log level of the application.
        public LogLevel LogLevel
        {
            get => this.logLevel;
            set => this.logLevel = value;
        }

        // Gets or sets the homepage of the application.
        public Uri Homepage
        {
            get => this.homepage;
            set => this.homepage = value;
        }

        // Gets or sets the license URL of the application.
        public Uri LicenseUrl
        {
            get => this.licenseUrl;
            set => this.licenseUrl = value;
        }

        // Gets or sets the version of the software application.
        public Version Version
        {
            get => this.version;
            set => this.version = value;
        }

        #endregion
    }
}
