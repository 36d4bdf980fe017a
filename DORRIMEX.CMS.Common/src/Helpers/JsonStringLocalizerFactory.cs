/*
 * Supplies string localizers backed by embedded JSON files named after the site's current ISO
 * language, falling back to en.json. The factory caches the parsed file, a map from section name
 * to key-text pairs, together with its Global section. It reloads both when the website service
 * reports a different language. Each localizer looks a key up first in the section named after the
 * requesting type, then in Global, and otherwise returns a bracketed marker.
 */
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using System.Text.Json;

namespace DORRIMEX.CMS.Common.Helpers;

public class JsonStringLocalizerFactory : IStringLocalizerFactory
{
    private readonly IWebsiteService _websiteService;

    private string ResourcesPath { get; }
    private Dictionary<string, Dictionary<string, string>>? _stringMap { get; set; }
    private Dictionary<string, string>? _global { get; set; }
    /// <summary>
    /// Records the language actually loaded. After a fallback it holds "en", so while the site
    /// language has no file, each Create(Type) sees a mismatch and parses en.json again.
    /// </summary>
    private string _currentIsoLanguage = "";

    public JsonStringLocalizerFactory(IOptions<LocalizationOptions> options, IWebsiteService websiteService)
    {
        ResourcesPath = options.Value.ResourcesPath;
        _websiteService = websiteService;
    }

    public IStringLocalizer Create(Type resourceSource)
    {
        if (_stringMap == null || _currentIsoLanguage != _websiteService.CurrentIsoLanguage)
        {
            _currentIsoLanguage = _websiteService.CurrentIsoLanguage;
            // Resources are read from the assembly that declares resourceSource, so the JSON must
            // be embedded there.
            var provider = new EmbeddedFileProvider(resourceSource.Assembly);
            var fileInfo = provider.GetFileInfo(Path.Combine(ResourcesPath, _currentIsoLanguage + ".json"));
            if (!fileInfo.Exists)
            {
                fileInfo = provider.GetFileInfo(Path.Combine(ResourcesPath, "en.json"));
                _currentIsoLanguage = "en";
            }

            if (fileInfo.Exists)
            {
                using Stream stream = fileInfo.CreateReadStream();
                // Blocks on the async parse. The file must be an object of objects that includes a
                // Global section, e.g. {"Global":{"Save":"Save"},"LoginInfo":{"Title":"Sign in"}};
                // without Global, the indexer throws.
                _stringMap = JsonSerializer.DeserializeAsync<Dictionary<string, Dictionary<string, string>>>(stream).Result;
                _global = _stringMap["Global"];
            }
        }

        Dictionary<string, string>? stringSource = null;
        // A type with no section leaves stringSource null, so its localizer answers from Global
        // alone. Sections are keyed by the type's short Name, so same-named types in different
        // namespaces share one section.
        _stringMap.TryGetValue(resourceSource.Name, out stringSource);
        return new JsonStringLocalizer(resourceSource.Name, stringSource, _global);
    }


    /// <summary>
    /// Ignores baseName and location. If the named client type resolves, it loads the JSON from
    /// that type's assembly; it then returns null. Its lasting effect is the refreshed _stringMap
    /// and _global, which a later Create(Type) reuses while the language is unchanged.
    /// </summary>
    public IStringLocalizer? Create(string baseName, string location)
    {
        var type = Type.GetType("DORRIMEX.CMS.Client.App, DORRIMEX.CMS.Client");
        if (type != null)
        {
            var provider = new EmbeddedFileProvider(type.Assembly);
            var fileInfo = provider.GetFileInfo(Path.Combine(ResourcesPath, _websiteService.CurrentIsoLanguage + ".json"));
            _currentIsoLanguage = _websiteService.CurrentIsoLanguage;

            if (!fileInfo.Exists)
            {
                fileInfo = provider.GetFileInfo(Path.Combine(ResourcesPath, "en.json"));
                _currentIsoLanguage = "en";
            }

            using Stream stream = fileInfo.CreateReadStream();
            _stringMap = JsonSerializer.DeserializeAsync<Dictionary<string, Dictionary<string, string>>>(stream).Result;
            _global = _stringMap["Global"];
        }

        return null;
    }
}

public class JsonStringLocalizer : IStringLocalizer
{
    private string Name { get; }
    private Dictionary<string, string>? StringMap { get; set; }
    private Dictionary<string, string>? GlobalStringMap { get; set; }

    public JsonStringLocalizer(string name, Dictionary<string, string>? stringMap, Dictionary<string, string>? globalStringMap)
    {
        Name = name;
        StringMap = stringMap;
        GlobalStringMap = globalStringMap;
    }

    /// <summary>
    /// Copies Global first and the type's section second, so a key present in both takes the
    /// section's text. For example, Global Save="Save" with section Save="Store" gives Store.
    /// includeParentCultures is not consulted.
    /// </summary>
    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
    {
        var strings = new Dictionary<string, string>();

        if (GlobalStringMap != null)
        {
            foreach (var entry in GlobalStringMap)
                strings[entry.Key] = entry.Value;
        }

        if (StringMap != null)
        {
            foreach (var entry in StringMap)
                strings[entry.Key] = entry.Value;
        }

        return strings.Select(s => new LocalizedString(s.Key, s.Value));
    }

    public LocalizedString this[string name]
    {
        get
        {
            string? value = null;

            if (StringMap != null)
            {
                StringMap.TryGetValue(name, out value);
            }

            if (GlobalStringMap != null && value == null)
            {
                GlobalStringMap.TryGetValue(name, out value);
            }

            // A missing key is written to the console and returned as a marker such as "[LoginInfo
            // - Title]", which keeps untranslated keys visible.
            if (value == null)
            {
                Console.WriteLine($"[{Name} - {name}]");
                value = $"[{Name} - {name}]";
            }

            return new LocalizedString(name, value);
        }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            string? value = null;

            if (StringMap != null)
            {
                StringMap.TryGetValue(name, out value);
            }

            if (GlobalStringMap != null && value == null)
            {
                GlobalStringMap.TryGetValue(name, out value);
            }

            // Same lookup, then string.Format: "{0} items" with 3 gives "3 items". A missing key
            // formats the bracketed marker and does not log it.
            return new LocalizedString(name, string.Format(value ?? $"[{Name} - {name}]", arguments));
        }
    }
}
