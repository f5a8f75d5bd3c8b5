/*
 * Tracks one file to fetch from a device, identified by IO address and file name, with handlers
 * stored under string ids. It counts as registered while at least one handler remains, and
 * UnregisterHandler removes the "Default" id unless another is given.
 */
using System.Collections.Concurrent;

namespace VELTETOR.Ecdac.Internal;

internal sealed class FileToDownload
{
    public IEC104Device Device { get; }
    public uint FileIOAddress { get; }
    public ushort FileName { get; }
    public ConcurrentDictionary<string, IEcdacFileHandler> RegisteredFileHandlers { get; } = new();
    public DateTime? LastDownloadAttempt { get; set; }
    public bool IsRegistered => !RegisteredFileHandlers.IsEmpty;

    public FileToDownload(IEC104Device device, uint fileIoAddress, ushort fileName)
    {
        Device = device;
        FileIOAddress = fileIoAddress;
        FileName = fileName;
    }

    public void UnregisterHandler(string handlerId = "Default")
    {
        RegisteredFileHandlers.TryRemove(handlerId, out _);
    }
}
