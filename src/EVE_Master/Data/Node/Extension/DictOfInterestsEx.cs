using EVE_Master.Data.Primitives;
using Newtonsoft.Json;
using System.Collections.Immutable;

namespace EVE_Master.Data.Node.Extension;

/// <summary>
/// Reads the values of a node's dictEntriesOfInterest.
/// </summary>
public static class DictOfInterestsEx
{
    /// <summary>
    /// A string is returned as it is; anything else as compact JSON.
    /// </summary>
    public static string GetValue(object? value) => value as string ?? JsonConvert.SerializeObject(value, Formatting.None);

    /// <summary>
    /// Floating numbers are truncated. Large integers may come as an object holding "int_low32".
    /// </summary>
    public static int? ParseInt(this object? token) => token switch
    {
        int i => i,
        long l => (int)l,
        double d => (int)d,
        string s => int.TryParse(s, out var parsed) ? parsed : null,
        ImmutableDictionary<string, object> dict => dict.TryGetValue("int_low32", out var low) ? low.ParseInt() : null,
        _ => null
    };

    /// <summary>
    /// The "_color" object holds percentages from 0 to 100 under PyColor's field names.
    /// </summary>
    public static Color? ParseColor(this object? token)
    {
        if (token is not ImmutableDictionary<string, object> dict)
            return null;

        float? Channel(string key) => dict.TryGetValue(key, out var value) && value.ParseInt() is { } percent ? percent / 100f : null;

        var r = Channel("rPercent");
        var g = Channel("gPercent");
        var b = Channel("bPercent");
        var a = Channel("aPercent");
        return r.HasValue && g.HasValue && b.HasValue && a.HasValue ? new Color(r.Value, g.Value, b.Value, a.Value) : null;
    }
}
