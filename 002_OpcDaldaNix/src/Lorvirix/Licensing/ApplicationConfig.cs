using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

/// <summary>
/// A licensed product. No key is accepted: with no key the product runs in the evaluation its
/// context configures, counted from the first use recorded on the machine; a key set is refused.
/// </summary>
internal class ApplicationConfig
{
    #region Fields

    private readonly object syncRoot = new object();
    private DateTime? firstUse;

    #endregion

    #region Constructors

    public ApplicationConfig(ProductInfo product, Assembly assembly, LicenseDefinition[] entries)
    {
        this.Product = product;
        this.Assembly = assembly;
        this.Entries = new EntryCollection(entries);
    }

    #endregion

    #region Properties

    internal ProductInfo Product { get; }

    internal Assembly Assembly { get; }

    internal EntryCollection Entries { get; }

    internal string Key { get; set; }

    internal Type LicensedType => this.Entries.Select(entry => entry.Counter?.LicensedType).FirstOrDefault(type => type != null) ?? typeof(ApplicationConfig);

    internal int EvaluationDays => this.Entries.Max(entry => entry.Counter?.Context?.EvaluationDays ?? 0);

    #endregion

    #region Methods

    /// <summary>
    /// Gets the properties of the product's contexts, which the license filters match against.
    /// </summary>
    internal IReadOnlyDictionary<string, object> enw()
    {
        var properties = new Dictionary<string, object>();

        foreach (var entry in this.Entries.Where(entry => entry.Counter?.Context != null))
        {
            foreach (var property in entry.Counter.Context.GetProperties())
                properties[property.Key] = property.Value;
        }

        return properties;
    }

    /// <summary>
    /// Gets the days of the evaluation left; zero once it has ended.
    /// </summary>
    internal int GetEvaluationDaysLeft()
    {
        int days = this.EvaluationDays;
        double used = Math.Max(0, (DateTime.UtcNow - this.GetFirstUse()).TotalDays);

        return Math.Max(0, Math.Min(days, days - (int)Math.Floor(used)));
    }

    internal LicenseState GetState()
    {
        if (!string.IsNullOrEmpty(this.Key))
            return LicenseState.Invalid;

        if (this.EvaluationDays <= 0)
            return LicenseState.Unlicensed;

        return this.GetEvaluationDaysLeft() > 0 ? LicenseState.Evaluation : LicenseState.Expired;
    }

    internal LicenseInfo CreateInfo()
    {
        return new LicenseInfo(this);
    }

    public Opc.DaldaNix.ILicenseInfo GetLicenseInfo()
    {
        var info = new LicenseInfo2(this.CreateInfo);
        info.Refresh();

        return info;
    }

    /// <summary>
    /// Checks the features in order; the first that fails gives the exception, made by the
    /// feature's own handler or else by <paramref name="factory"/>. Returns null when all pass.
    /// </summary>
    public Exception Validate(Func<ApplicationConfig, LicenseState, Exception> factory, params LicenseFeature[] features)
    {
        foreach (var feature in features)
        {
            LicenseState state = feature.Check(this);

            if (!state.IsUsable)
                return feature.Handler?.Invoke(this, state) ?? factory(this, state);
        }

        return null;
    }

    public Exception CheckFeatures(Func<ApplicationConfig, LicenseState, Exception> factory, params LicenseFeature[] features)
    {
        return this.Validate(factory, features);
    }

    public Exception GetException(Func<ApplicationConfig, LicenseState, Exception> factory, params LicenseFeature[] features)
    {
        return this.Validate(factory, features);
    }

    /// <summary>
    /// Reports whether the product is licensed for the assembly; no key is accepted, so never.
    /// </summary>
    public bool IsLicensed(Assembly assembly)
    {
        return this.GetState() == LicenseState.Licensed;
    }

    public bool IsValid(string token)
    {
        return this.GetState() == LicenseState.Licensed;
    }

    /// <summary>
    /// Reads the first use of the product from a small file under the user's local application
    /// data folder, writing it there on the first call on the machine.
    /// </summary>
    private DateTime GetFirstUse()
    {
        lock (this.syncRoot)
        {
            if (this.firstUse == null)
            {
                string name = string.Concat(this.Product.Name.Split(Path.GetInvalidFileNameChars())) + ".firstuse";
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

                // The temporary folder stands in where the local application data folder cannot
                // be written; where neither can, no first use is on record and the evaluation counts
                // as ended.
                this.firstUse = (string.IsNullOrEmpty(folder) ? null : ReadFirstUse(Path.Combine(folder, "Opc.DaldaNix", name)))
                    ?? ReadFirstUse(Path.Combine(Path.GetTempPath(), "Opc.DaldaNix", name))
                    ?? DateTime.MinValue;
            }

            return this.firstUse.Value;
        }
    }

    private static DateTime? ReadFirstUse(string path)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            using (var stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
            using (var writer = new StreamWriter(stream))
            {
                DateTime now = DateTime.UtcNow;
                writer.Write(now.ToString("o", CultureInfo.InvariantCulture));

                return now;
            }
        }
        catch (IOException) when (File.Exists(path))
        {
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            return null;
        }

        // A record that cannot be read counts as an evaluation that has ended.
        for (int attempt = 0; ; attempt++)
        {
            try
            {
                string text = File.ReadAllText(path).Trim();

                // A first use recorded in the future counts as an evaluation that has ended too.
                if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime value))
                    return value.ToUniversalTime() <= DateTime.UtcNow ? value.ToUniversalTime() : DateTime.MinValue;

                if (attempt >= 3)
                    return DateTime.MinValue;
            }
            catch (Exception ex) when ((ex is IOException || ex is UnauthorizedAccessException) && attempt < 3)
            {
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return DateTime.MinValue;
            }

            System.Threading.Thread.Sleep(50);
        }
    }

    #endregion
}
