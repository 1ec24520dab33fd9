using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Opc.DaldaNix.Server
{
	/// <summary>
	/// Provides general information about a server.
	/// </summary>
	public partial class OpcServerInfo
	{
		#region Private Fields

		private static readonly Version zeroVersion = new Version(0, 0, 0, 0);
		private static readonly Regex versionRegex = new Regex(@"^\d+\.\d+\.\d+(\.\d+)?");

		#endregion


		#region Public Properties

		/// <summary>
		/// Gets the build date of a server.
		/// </summary>
		/// <value>
		/// The build date of a server.
		/// </value>
		public DateTime BuildDate { get; private set; }

		/// <summary>
		/// Sets the build date of a server.
		/// </summary>
		/// <param name="buildDate">The new build date of the server.</param>
		private void SetBuildDate(DateTime buildDate)
		{
			this.BuildDate = buildDate;
		}

		/// <summary>
		/// Gets the name of the company that created the server.
		/// </summary>
		/// <value>
		/// The name of the company that created the server.
		/// </value>
		public string CompanyName { get; private set; }

		/// <summary>
		/// Sets the name of the company that created the server.
		/// </summary>
		/// <param name="companyName">The new company name of the server.</param>
		private void SetCompanyName(string companyName)
		{
			this.CompanyName = companyName;
		}

		/// <summary>
		/// Gets the name of the server product.
		/// </summary>
		/// <value>
		/// The name of the server product.
		/// </value>
		public string ProductName { get; private set; }

		/// <summary>
		/// Sets the name of the server product.
		/// </summary>
		/// <param name="productName">The new product name of the server.</param>
		private void SetProductName(string productName)
		{
			this.ProductName = productName;
		}

		/// <summary>
		/// Gets the version of the server product.
		/// </summary>
		/// <value>
		/// The version of the server product.
		/// </value>
		public Version ProductVersion { get; private set; }

		/// <summary>
		/// Sets the version of the server product.
		/// </summary>
		/// <param name="productVersion">The new product version of the server.</param>
		private void SetProductVersion(Version productVersion)
		{
			this.ProductVersion = productVersion;
		}

		#endregion


		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServerInfo"/> class
		/// with only the specified <paramref name="companyName"/>.
		/// </summary>
		/// <param name="companyName">
		/// The company name of the server.
		/// </param>
		public OpcServerInfo(string companyName)
		{
			this.SetCompanyName(companyName);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServerInfo"/> class
		/// with the specified <paramref name="companyName"/> and <paramref name="productName"/>.
		/// </summary>
		/// <param name="companyName">
		/// The company name of the server.
		/// </param>
		/// <param name="productName">
		/// The product name of the server.
		/// </param>
		public OpcServerInfo(string companyName, string productName) : this(companyName)
		{
			this.SetProductName(productName);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServerInfo"/> class
		/// with the specified <paramref name="companyName"/>, <paramref name="productName"/>,
		/// and <paramref name="productVersion"/>.
		/// </summary>
		/// <param name="companyName">
		/// The company name of the server.
		/// </param>
		/// <param name="productName">
		/// The product name of the server.
		/// </param>
		/// <param name="productVersion">
		/// The product version of the server.
		/// </param>
		public OpcServerInfo(string companyName, string productName, Version productVersion) : this(companyName, productName)
		{
			this.SetProductVersion(productVersion);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServerInfo"/> class
		/// with the specified <paramref name="companyName"/>, <paramref name="productName"/>,
		/// <paramref name="productVersion"/> and <paramref name="buildDate"/>.
		/// </summary>
		/// <param name="companyName">
		/// The company name of the server.
		/// </param>
		/// <param name="productName">
		/// The product name of the server.
		/// </param>
		/// <param name="productVersion">
		/// The product version of the server.
		/// </param>
		/// <param name="buildDate">
		/// The build date of the server.
		/// </param>
		public OpcServerInfo(string companyName, string productName, Version productVersion, DateTime buildDate) : this(companyName, productName, productVersion)
		{
			this.SetBuildDate(buildDate);
		}

		#endregion


		#region Private Constructors

		/// <summary>
		/// Used only by the factory methods. Properties they do not set keep their defaults, so
		/// BuildDate stays DateTime.MinValue.
		/// </summary>
		private OpcServerInfo()
		{
		}

		#endregion


		#region Public Static Methods

		/// <summary>
		/// Creates an instance of the <see cref="OpcServerInfo"/> class
		/// with the information from the specified <paramref name="assembly"/>.
		/// </summary>
		/// <param name="assembly">
		/// The assembly that defines information about the server.
		/// </param>
		/// <returns>
		/// A new <see cref="OpcServerInfo"/> instance.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="assembly"/> is <see langword="null"/>.
		/// </exception>
		public static OpcServerInfo FromAssembly(Assembly assembly)
		{
			ArgumentGuard.ArgumentNotNull(assembly, nameof(assembly), false);

			var serverInfo = new OpcServerInfo();

			var assemblyInfo = new AssemblyInfo(assembly);
			serverInfo.SetCompanyName(assemblyInfo.CompanyName);
			serverInfo.SetProductName(assemblyInfo.ProductName);
			serverInfo.SetProductVersion(assemblyInfo.Version ?? zeroVersion);

			// Location is empty for assemblies loaded from a byte array, and then BuildDate stays
			// at its default.
			var assemblyLocation = assembly.Location;
			if (!String.IsNullOrEmpty(assemblyLocation))
			{
				var assemblyFile = new FileInfo(assemblyLocation);
				if (assemblyFile.Exists)
				{
					// The file's last write time in local time, which stands in for the build
					// date.
					serverInfo.SetBuildDate(assemblyFile.LastWriteTime);
				}
			}

			return serverInfo;
		}

		/// <summary>
		/// Creates an instance of the <see cref="OpcServerInfo"/> class
		/// with the information from the main module of the specified
		/// <paramref name="process"/>.
		/// </summary>
		/// <param name="process">
		/// The process that defines information about the server.
		/// </param>
		/// <returns>
		/// A new <see cref="OpcServerInfo"/> instance.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="process"/> is <see langword="null"/>.
		/// </exception>
		public static OpcServerInfo FromProcess(Process process)
		{
			ArgumentGuard.ArgumentNotNull(process, nameof(process), false);

			var serverInfo = new OpcServerInfo();

			// MainModule can throw when the process has exited or cannot be accessed; nothing here
			// catches that.
			var fileVersionInfo = process.MainModule.FileVersionInfo;
			serverInfo.SetCompanyName(fileVersionInfo.CompanyName);
			serverInfo.SetProductName(fileVersionInfo.ProductName);
			serverInfo.SetProductVersion(ResolveVersion(fileVersionInfo) ?? zeroVersion);

			var moduleFile = new FileInfo(process.MainModule.FileName);
			// If the file does not exist, LastWriteTime returns 1601-01-01 UTC converted to local
			// time rather than throwing.
			serverInfo.SetBuildDate(moduleFile.LastWriteTime);

			return serverInfo;
		}

		/// <summary>
		/// Tries ProductVersion whole, then its numeric prefix, then FileVersion whole, and returns
		/// null if none parses.
		/// </summary>
		private static Version ResolveVersion(FileVersionInfo fileVersionInfo)
		{
			var productVersionText = fileVersionInfo.ProductVersion;
			if (productVersionText != null)
			{
				// ProductVersion often carries suffixes such as "-beta", which Version.TryParse
				// rejects, hence the prefix attempt below.
				if (Version.TryParse(productVersionText, out var productVersion))
				{
					return productVersion;
				}

				// Any failure here falls through to the FileVersion attempt.
				try
				{
					var productVersionMatch = versionRegex.Match(productVersionText);
					if (productVersionMatch.Success && Version.TryParse(productVersionMatch.Value, out var productVersionPrefix))
					{
						return productVersionPrefix;
					}
				}
				catch (Exception)
				{
				}
			}

			// FileVersion is only parsed whole; a suffixed value is not trimmed and leads to null.
			var fileVersionText = fileVersionInfo.FileVersion;
			if (fileVersionText != null && Version.TryParse(fileVersionText, out var fileVersion))
			{
				return fileVersion;
			}

			return null;
		}

		#endregion
	}
}
