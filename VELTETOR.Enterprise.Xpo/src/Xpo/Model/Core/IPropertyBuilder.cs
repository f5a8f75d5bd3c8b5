/*
 * One Build method that produces an XpoModelProperty from the builder's state.
 */
namespace VELTETOR.Enterprise.Xpo.Model.Core
{
    public interface IPropertyBuilder
    {
        XpoModelProperty Build();
    }
}
