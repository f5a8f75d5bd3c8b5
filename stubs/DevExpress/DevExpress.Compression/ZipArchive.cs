// Stands in for DevExpress.Compression.ZipArchive (a zip archive built in memory and saved to a stream), written from
// this project's callers (027 ExceptionReporter). The archive is written with System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace DevExpress.Compression
{
    public class ZipArchive : IDisposable
    {
        private readonly List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();

        /// <summary>Adds a file holding the text as UTF-8.</summary>
        public void AddText(string name, string content) => AddByteArray(name, Encoding.UTF8.GetBytes(content ?? string.Empty));

        public void AddByteArray(string name, byte[] content) => entries.Add(new KeyValuePair<string, byte[]>(name, content ?? new byte[0]));

        /// <summary>Writes the archive with its files to the stream, which stays open.</summary>
        public void Save(Stream stream)
        {
            using (var archive = new System.IO.Compression.ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var entry in entries)
                {
                    using (var target = archive.CreateEntry(entry.Key).Open())
                    {
                        target.Write(entry.Value, 0, entry.Value.Length);
                    }
                }
            }
        }

        public void Save(string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                Save(stream);
            }
        }

        public void Dispose() => entries.Clear();
    }
}
