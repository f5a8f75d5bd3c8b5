/*
 * Label token contract with a single readable and writable name.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface ILabelToken
    {
        string Name { get; set; }
    }
}
