// Stands in for DevExpress.Utils.DefaultBoolean (a three-state option: true, false or the default), written from this
// project's callers.
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
