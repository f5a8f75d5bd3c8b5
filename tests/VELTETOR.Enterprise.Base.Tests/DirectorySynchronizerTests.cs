/*
 * Exercises a directory synchronizer against real files in a temporary tree. Each test builds
 * source and destination folders with chosen contents and last-write times. It runs either a full
 * tree synchronization or a single-file one, then reads back what the destination holds. The root
 * is unique per test-class instance and is removed in Dispose, so no test sees another's files.
 */
using VELTETOR.Enterprise.IO;
using Xunit;

namespace VELTETOR.Enterprise.Base.Tests;

public class DirectorySynchronizerTests : IDisposable
{
    /// <summary>
    /// A fresh GUID per instance; xUnit builds a new instance for each test, so every test gets its
    /// own tree.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "dirsync-" + Guid.NewGuid().ToString("N"));

    private string Source => Path.Combine(root, "source");

    private string Destination => Path.Combine(root, "destination");

    private static void Write(string path, string content, DateTime lastWrite)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        // Set after writing, since the write itself stamps the file with the current time and
        // would erase the chosen age.
        File.SetLastWriteTime(path, lastWrite);
    }

    [Fact]
    public void Destination_mirrors_the_source_tree()
    {
        var now = DateTime.Now;
        Write(Path.Combine(Source, "a.txt"), "new a", now);
        Write(Path.Combine(Source, "sub", "b.txt"), "b", now);
        Write(Path.Combine(Source, "sub", "deep", "c.txt"), "c", now);
        // One hour older than the source copy, so it must be overwritten; extra.txt and the gone
        // folder have no source counterpart and must be deleted, the folder with its contents.
        Write(Path.Combine(Destination, "a.txt"), "old a", now.AddHours(-1));
        Write(Path.Combine(Destination, "extra.txt"), "extra", now);
        Write(Path.Combine(Destination, "gone", "x.txt"), "x", now);

        new DirectorySynchronizer().Synchronize(Source, Destination);

        Assert.Equal("new a", File.ReadAllText(Path.Combine(Destination, "a.txt")));
        Assert.Equal("b", File.ReadAllText(Path.Combine(Destination, "sub", "b.txt")));
        Assert.Equal("c", File.ReadAllText(Path.Combine(Destination, "sub", "deep", "c.txt")));
        Assert.False(File.Exists(Path.Combine(Destination, "extra.txt")));
        Assert.False(Directory.Exists(Path.Combine(Destination, "gone")));
    }

    [Theory]
    [InlineData(-1, true)]  // source newer: copied
    [InlineData(0, false)]  // same time: kept
    [InlineData(1, false)]  // destination newer: kept
    public void File_is_copied_only_when_the_source_is_newer(int destinationAgeHours, bool copied)
    {
        var now = DateTime.Now;
        Write(Path.Combine(Source, "f.txt"), "source", now);
        // A negative age makes the destination older; the zero row shows that equal times do not
        // count as newer.
        Write(Path.Combine(Destination, "f.txt"), "destination", now.AddHours(destinationAgeHours));

        bool result = new DirectorySynchronizer().SynchronizeFile(Path.Combine(Source, "f.txt"), Destination);

        Assert.Equal(copied, result);
        Assert.Equal(copied ? "source" : "destination", File.ReadAllText(Path.Combine(Destination, "f.txt")));
    }

    [Fact]
    public void Missing_source_file_is_an_error()
    {
        Directory.CreateDirectory(Destination);
        Write(Path.Combine(Destination, "f.txt"), "destination", DateTime.Now);

        // The source directory is never created, so the source FileInfo points at nothing and the
        // comparison throws instead of giving a result.
        Assert.Throws<FileNotFoundException>(() => DirectorySynchronizer.IsSourceNewest(new FileInfo(Path.Combine(Source, "f.txt")), new FileInfo(Path.Combine(Destination, "f.txt"))));
    }

    public void Dispose()
    {
        if (Directory.Exists(root))
        {
            Directory.Delete(root, true);
        }
    }
}
