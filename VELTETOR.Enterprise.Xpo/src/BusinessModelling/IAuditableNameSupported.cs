/*
 * Declares a read-only auditable name that an implementing object exposes as text.
 */
namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IAuditableNameSupported
    {
		string AuditableName { get; }
    }
}
