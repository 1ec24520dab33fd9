using System;
using System.Collections.Generic;

/// <summary>
/// Holds what a product configures for use without a key: the evaluation days and the properties
/// the license filters match against.
/// </summary>
internal sealed class LicenseContext
{
    #region Fields

    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

    #endregion

    #region Constructors

    private LicenseContext()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the days the product runs without a key, counted from its first use on the machine.
    /// </summary>
    internal int EvaluationDays { get; private set; }

    #endregion

    #region Methods

    public static LicenseContext Create()
    {
        return new LicenseContext();
    }

    /// <summary>
    /// The three products name the setting of the evaluation days differently.
    /// </summary>
    public void SetInitialEvaluationDays(int days)
    {
        this.EvaluationDays = days;
    }

    public void SetLimit(int days)
    {
        this.EvaluationDays = days;
    }

    public void SetFormatVersion(int days)
    {
        this.EvaluationDays = days;
    }

    public Dictionary<string, object> GetProperties()
    {
        return this.properties;
    }

    public Dictionary<string, object> GetParameters()
    {
        return this.properties;
    }

    #endregion
}

/// <summary>
/// Binds a license context to the type whose instances it licenses.
/// </summary>
internal sealed class LicenseCounter
{
    private LicenseCounter(Type licensedType, LicenseContext context)
    {
        this.LicensedType = licensedType;
        this.Context = context;
    }

    internal Type LicensedType { get; }

    internal LicenseContext Context { get; }

    public static LicenseCounter Create<T>(LicenseContext context)
    {
        return new LicenseCounter(typeof(T), context);
    }
}

/// <summary>
/// Names a licensed product.
/// </summary>
internal sealed class ProductInfo
{
    public ProductInfo(int id, string name, string title)
    {
        this.Id = id;
        this.Name = name;
        this.Title = title;
    }

    internal int Id { get; }

    internal string Name { get; }

    internal string Title { get; }
}

/// <summary>
/// One licensed part of a product.
/// </summary>
internal sealed class LicenseDefinition
{
    public LicenseDefinition(Guid id, string name, object description, LicenseCounter counter, object options, string edition, bool optional)
    {
        this.Id = id;
        this.Name = name;
        this.Counter = counter;
        this.Edition = edition;
    }

    internal Guid Id { get; }

    internal string Name { get; }

    internal LicenseCounter Counter { get; }

    internal string Edition { get; }
}

/// <summary>
/// Names the keys of the license properties.
/// </summary>
internal static class PropertyKey
{
    public const string LicenseKeyRequired = nameof(LicenseKeyRequired);
}
