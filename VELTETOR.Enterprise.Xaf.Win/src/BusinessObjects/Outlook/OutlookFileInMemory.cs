/*
 * Pairs a file's name with its full content in memory; both are set once in the constructor.
 */
using System.IO;

namespace VELTETOR.Enterprise.Xaf.Win.BusinessObjects.Outlook;

public class OutlookFileInMemory {
    public string FileName { get; }
    public MemoryStream Stream { get; }

    public OutlookFileInMemory(string fileName, MemoryStream ms) {
        this.FileName = fileName;
        this.Stream = ms;
    }
}
