/*
 * Defines one dashboard database view over MetricValue, exposing Timestamp, Value and the related
 * metric's Code under the dashboards name prefix. Because the class is marked obsolete as an
 * error, any reference to it fails to compile.
 */
#nullable enable

#pragma warning disable CS0618 // Typ nebo člen je zastaralý
using System.Collections.Generic;
using VELTETOR.Enterprise.Persistent.Impl.Generators.ViewGenerator;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persistent.Interoperability.DataView;

[System.Obsolete("Toto zatím nemá smysl používat, dokud nebudeme umět generovat databázové pohledy i pro PostgreSQL. To se bude možná řešit v projektu ZENSATRA/LANLENO.", true)]
public class DashboardsDataViewManager : DataViewManager
{
    public DashboardsDataViewManager(IUnitOfWorkFactory unitOfWorkFactory) : base(unitOfWorkFactory)
    {
    }

    protected override string ViewPrefix => "BOMES_Views_Dashboards_";

    protected override IEnumerable<XPViewGenerator> GetViewGenerators(IElrivioUnitOfWork uow)
    {
        yield return GetMetricValues(uow);
    }

    public XPViewGenerator GetMetricValues(IElrivioUnitOfWork uow)
    {
        XPViewGenerator generator = new(uow, typeof(MetricValue));
        generator.AddProperty(new XPViewProperty("Timestamp", "Timestamp"));
        generator.AddProperty(new XPViewProperty("Value", "Value"));
        // The column name comes first and the source path second; the path follows the Metric
        // reference to its Code, flattened into the Metric_Code column.
        generator.AddProperty(new XPViewProperty("Metric_Code", "Metric.Code"));

        generator.ViewName = "MetricValues";


        return generator;
    }
}
