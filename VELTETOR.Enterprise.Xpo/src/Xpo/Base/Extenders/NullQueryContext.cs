/*
 * Byte-backed enum with two members, Object (0) and Objects (1).
 */
namespace VELTETOR.Enterprise.Xpo.Base.Extenders
{
    public enum NullQueryContext : byte
    {
        Object,
        Objects
    }
}
