/*
 * Byte-backed enum; Default is zero, so an unset value means Default.
 */
namespace VELTETOR.Enterprise.Xpo.Cache
{
    public enum TypeInfoCreateMode : byte
    {
        Default = 0,
        FromXpoModel = 1
    }
}
