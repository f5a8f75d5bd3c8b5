/*
 * Carries a file's bytes with the device it belongs to; the constructor sets those two, while
 * size, IO address, file name and emptiness come from object initializers.
 */
namespace VELTETOR.Ecdac;

public class EcdacFile
{
    public bool IsEmpty { get; init; }
    public IEC104Device Unit { get; }
    public uint Size { get; init; }
    public uint IoAddress { get; init; }
    public ushort FileName { get; init; }
    public byte[] Bytes { get; }

    public EcdacFile(IEC104Device device, byte[] bytes)
    {
        Unit = device;
        Bytes = bytes;
    }
}
