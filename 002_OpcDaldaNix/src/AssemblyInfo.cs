using System;
using System.Reflection;

/// <summary>
/// Reads the product information of an assembly from its attributes.
/// </summary>
internal sealed class AssemblyInfo
{
    #region Fields

    private readonly Assembly assembly;

    #endregion

    #region Constructors

    public AssemblyInfo(Assembly assembly)
    {
        this.assembly = assembly;
    }

    #endregion

    #region Properties

    public string CompanyName => Company();

    public string ProductName => Product();

    public Version Version => GetVersion();

    #endregion

    #region Methods

    public Assembly GetAssembly() => this.assembly;

    public string Company() => this.assembly?.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;

    public string Copyright() => this.assembly?.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;

    public string GetDescription() => this.assembly?.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description;

    public string GetProduct() => Product();

    public Version GetVersion() => this.assembly?.GetName().Version;

    public string Product() => this.assembly?.GetCustomAttribute<AssemblyProductAttribute>()?.Product;

    public string b() => Company();

    public Version eqe() => GetVersion();

    public string g() => Product();

    #endregion
}
