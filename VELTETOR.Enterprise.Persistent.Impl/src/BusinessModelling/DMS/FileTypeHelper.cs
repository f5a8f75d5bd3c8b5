/*
 * Maps a file extension to a MIME type and a file-type category, using a dictionary built lazily
 * from an embedded JSON resource. Lookups normalize the extension to lowercase without leading
 * dots, and unknown extensions get a shared empty info. Default image names are special-cased for
 * Word and PDF extensions; all other extensions use a name derived from the enum value.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.DMS
{
    public static class FileTypeHelper
    {
        // k: extension without dot, v: FileTypeInfo
        private static Dictionary<string, FileTypeInfo>? _cache;

        private static void Init()
        {
            if (_cache == null)
            {
                // Manifest resource names carry a prefix, so the resource is found by its name
                // suffix.
                string fileName = typeof(FileTypeHelper).Assembly.GetManifestResourceNames().FirstOrDefault(x => x != null && x.EndsWith("file_types.json"))!;
                using (Stream s = typeof(FileTypeHelper).Assembly.GetManifestResourceStream(fileName)!)
                using (StreamReader reader = new StreamReader(s))
                {
                    if (JsonNode.Parse(reader.ReadToEnd()) is JsonObject jsonObject)
                    {
                        var cache = new Dictionary<string, FileTypeInfo>();
                        foreach (var kvp in jsonObject)
                        {
                            string key = kvp.Key;
                            if (kvp.Value is JsonObject jo)
                            {
                                // Matching ignores case; an unknown or missing FileType leaves
                                // fileType at the enum's default value.
                                Enum.TryParse(jo["FileType"]?.ToString(), true, out FileType fileType);
                                FileTypeInfo fti = new FileTypeInfo
                                {
                                    MimeType = (jo["MimeType"]?.ToString()).TrimToEmptyString() ?? string.Empty,
                                    FileType = fileType
                                };
                                // Keys are lowercased so lookups ignore case, and a later key that
                                // differs only in case overwrites an earlier one.
                                cache[key.ToLowerInvariant()] = fti;
                            }
                        }

                        // The dictionary is published only after it is fully built, so readers
                        // never see a partial cache.
                        _cache = cache;
                    }
                }
            }
        }

        public static FileTypeInfo GetFileTypeInfoByExtension(string? extension)
        {
            Init();
            // For example " .PDF" becomes "pdf", matching the cache key; TrimStart removes every
            // leading dot.
            extension = extension.TrimToEmptyString().ToLowerInvariant().TrimStart('.');
            if (_cache!.TryGetValue(extension, out FileTypeInfo? fti))
            {
                return fti;
            }

            // The same shared instance is returned for every miss, with FileType Other and a null
            // MimeType.
            return FileTypeInfo.Empty;
        }

        private static string GetEnumImageNamge(FileType fileType) => $"Enum_FileType_{fileType}";

        public static string? GetDefaultImageName(string? extension, FileType fileType)
        {
            string? result = null;
            if (!string.IsNullOrWhiteSpace(extension))
            {
                // The dot is not stripped here, so "pdf" matches but ".pdf" falls through to the
                // enum-based name.
                extension = extension.ToLowerInvariant().Trim();
                switch (extension)
                {
                    case "doc":
                    case "docx":
                        result = "Enum_FileType_Word";
                        break;

                    case "pdf":
                        result = "Enum_FileType_Pdf";
                        break;
                }
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                // For example FileType.Pdf gives "Enum_FileType_Pdf".
                result = GetEnumImageNamge(fileType);
            }

            return result;
        }
    }

    /// <summary>
    /// File type information holder for cache
    /// </summary>
    public class FileTypeInfo
    {
        /// <summary>
        /// Mime type of a file. For example "application/msword".
        /// <para>See https://docs.fileformat.com/word-processing/docx/</para>
        /// </summary>
        public string? MimeType { get; set; }

        /// <summary>
        /// File type category. For example Word, Pdf...
        /// </summary>
        public FileType FileType { get; set; } = FileType.Other;

        public static readonly FileTypeInfo Empty = new FileTypeInfo();
    }
}
