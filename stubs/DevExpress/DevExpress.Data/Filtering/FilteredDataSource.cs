// Stands in for DevExpress.Data.Filtering's filtered data source contracts (a list or source whose items a criteria
// filters), written from this project's callers.
using System.ComponentModel;

namespace DevExpress.Data.Filtering
{
    public interface IFilteredDataSource
    {
        CriteriaOperator Filter { get; set; }
    }

    public interface IFilteredXtraBindingList : IBindingList
    {
        CriteriaOperator Filter { get; set; }
    }
}
