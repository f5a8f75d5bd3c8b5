/*
 * Looks up page ids by name without regard to case. Keys are lowercased with the invariant culture
 * once and frozen, and each query is lowercased the same way before lookup.
 */
using System.Collections.Frozen;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Code.ContextHelp;

internal sealed class InvariantContextHelpManager : ContextHelpManager
{
    private readonly FrozenDictionary<string, int> _dictionary;

    public InvariantContextHelpManager(Dictionary<string, int> dictionary)
    {
        ElrivioArgumentException.ThrowIfNull(dictionary, nameof(dictionary));

        var lowercase = new Dictionary<string, int>(dictionary.Count);
        // Keys that differ only in case collapse into one entry, and the last one enumerated wins.
        foreach (var x in dictionary) lowercase[x.Key.ToLowerInvariant()] = x.Value;
        _dictionary = lowercase.ToFrozenDictionary();
    }

    protected override int? FindPageId(string pageName)
    {
        ElrivioArgumentException.ThrowIfNull(pageName, nameof(pageName));

        return _dictionary.TryGetValue(pageName.ToLowerInvariant(), out var result) ? result : null;
    }
}
