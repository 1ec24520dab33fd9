/*
 * Answers each settings query by looking up a fixed key in the dictionary given at construction,
 * and returns the stored string or null when the key is absent. The second and third settings fall
 * back to their own keyed fallback lookups, and GetPreferredValue tries two keys in order. The
 * flag and worker-count readers parse their text leniently and default to false and 1. The
 * dictionary is kept by reference, so later changes made by its owner show through.
 */
using System.Collections.Generic;

/// <summary>
/// Provides settings that are read from a dictionary of key/value pairs.
/// </summary>
[System.Reflection.Preserve]
internal sealed class DictionarySettings : SettingsBase {
    private readonly Dictionary<string, string> values;

    internal DictionarySettings(Dictionary<string, string> values) {
        // Rejects a null dictionary up front so the lookups below never need null checks.
        ArgumentGuard.NotNull(values, ResourceStringCache.Lookup(414780639), false);
        this.values = values;
    }

    public override string FirstSetting() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414898044), out var value) ? value : null;
    }

    public override string SecondSetting() {
        // If the primary key is missing this returns SecondSettingFallback, which itself gives
        // null when its own key is also absent.
        return this.values.TryGetValue(ResourceStringCache.Lookup(414897827), out var value) ? value : this.SecondSettingFallback();
    }

    public override string ThirdSetting() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414897738), out var value) ? value : this.ThirdSettingFallback();
    }

    public override string FourthSetting() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414897203), out var value) ? value : null;
    }

    public override string FifthSetting() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414898012), out var value) ? value : null;
    }

    public override string SixthSetting() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414898073), out var value) ? value : null;
    }

    public override string SecondSettingFallback() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414898132), out var value) ? value : null;
    }

    public override string ThirdSettingFallback() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414898163), out var value) ? value : null;
    }

    public override string SeventhSetting() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414897870), out var value) ? value : null;
    }

    /// <summary>
    /// Gets the value of the preferred key, or else the value of the alternative key.
    /// </summary>
    public string GetPreferredValue() {
        // The preferred key wins even when its stored value is null or empty; only an absent key
        // moves on to the alternative.
        if (this.values.TryGetValue(ResourceStringCache.Lookup(414897788), out var preferred)) {
            return preferred;
        }

        if (this.values.TryGetValue(ResourceStringCache.Lookup(414897763), out var alternative)) {
            return alternative;
        }

        return null;
    }

    public override string EighthSetting() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414897921), out var value) ? value : null;
    }

    public override string NinthSetting() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414897955), out var value) ? value : null;
    }

    /// <summary>
    /// Determines whether the setting is enabled.
    /// </summary>
    public bool IsEnabled() {
        // bool.TryParse ignores case, so "True" or "TRUE" enable it; a missing key, unparsable
        // text such as "yes" or "1", or "false" all give false.
        return this.values.TryGetValue(ResourceStringCache.Lookup(414897688), out var value)
            && bool.TryParse(value, out var enabled)
            && enabled;
    }

    /// <summary>
    /// Gets the number of workers, at least one.
    /// </summary>
    public int GetWorkerCount() {
        // Zero, negative, non-numeric or out-of-int-range text all fall back to 1; for example "4"
        // gives 4, "0" gives 1 and "abc" gives 1.
        if (this.values.TryGetValue(ResourceStringCache.Lookup(414897846), out var value)
            && int.TryParse(value, out var count)
            && count > 0) {
            return count;
        }

        return 1;
    }

    public override string TenthSetting() {
        return this.values.TryGetValue(ResourceStringCache.Lookup(414897946), out var value) ? value : null;
    }
}
