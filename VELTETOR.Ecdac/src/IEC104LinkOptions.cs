/*
 * Link timing and window settings, defaulting to T1 15, T2 20, T3 20, K 12 and W 8; all are
 * init-only, so the shared Default instance cannot be altered.
 */
namespace VELTETOR.Ecdac;

public class IEC104LinkOptions
{
    public uint T1 { get; init; } = 15;
    public uint T2 { get; init; } = 20;
    public uint T3 { get; init; } = 20;
    public ushort K { get; init; } = 12;
    public ushort W { get; init; } = 8;

    public IEC104LinkOptions()
    {
    }

    public IEC104LinkOptions(uint t1, uint t2, uint t3, ushort k, ushort w)
    {
        T1 = t1;
        T2 = t2;
        T3 = t3;
        K = k;
        W = w;
    }

    public static IEC104LinkOptions Default { get; } = new();
}
