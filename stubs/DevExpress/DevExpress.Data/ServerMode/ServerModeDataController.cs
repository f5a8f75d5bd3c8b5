// Stands in for the grid data controllers of DevExpress.Data (BaseGridController, the server-mode controller, its
// columns and the arguments of a unique-values query), DevExpress.Data.Helpers (the filter helpers and the inliner of
// unbound columns) and DevExpress.Data.Summary (SummaryItemTypeHelper), written from this project's callers: 027's
// grid view makes a server-mode controller whose filter helper lists a column's unique values from the list source.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Data.Helpers;

namespace DevExpress.Data
{
    /// <summary>A list that answers queries itself (the list source of a grid in server mode).</summary>
    public interface IListServer
    {
        /// <summary>The distinct values of <paramref name="expression"/> over the objects the filter selects, at most <paramref name="maxCount"/> (all when negative).</summary>
        object[] GetUniqueColumnValues(CriteriaOperator expression, int maxCount, CriteriaOperator filter, bool ignoreAppliedFilter);
    }

    /// <summary>Called when an asynchronous operation of the controller ends.</summary>
    public delegate void OperationCompleted(object arguments);

    /// <summary>A column the data controller knows: a bound property or an unbound column with an expression.</summary>
    public class DataColumnInfo
    {
        public DataColumnInfo(PropertyDescriptor propertyDescriptor) { PropertyDescriptor = propertyDescriptor; }

        public PropertyDescriptor PropertyDescriptor { get; }
        public string Name => PropertyDescriptor?.Name;
        public Type Type => PropertyDescriptor?.PropertyType;
        public bool Unbound { get; set; }
        public string UnboundExpression { get; set; }
        public bool UnboundWithExpression => Unbound && !string.IsNullOrEmpty(UnboundExpression);

        /// <summary>The column's type with Nullable&lt;T&gt; unwrapped.</summary>
        public Type GetDataType() => Type == null ? null : Nullable.GetUnderlyingType(Type) ?? Type;
    }

    public class DataColumnInfoCollection : Collection<DataColumnInfo>
    {
        public DataColumnInfo this[string name] => this.FirstOrDefault(c => c.Name == name);
    }

    /// <summary>What a unique-values query asks for.</summary>
    public class ColumnValuesArguments
    {
        public int MaxCount { get; set; } = -1;
        public bool RoundDateTime { get; set; }
        public CriteriaOperator Filter { get; set; }
        public bool IgnoreAppliedFilter { get; set; }
        public bool ImplyNullLikeEmptyStringWhenFiltering { get; set; }
    }

    /// <summary>The data controller under a grid view: its columns and the helper that answers filter queries.</summary>
    public class BaseGridController
    {
        private FilterHelper filterHelper;

        public DataColumnInfoCollection Columns { get; } = new DataColumnInfoCollection();

        public FilterHelper FilterHelper => filterHelper ??= CreateFilterHelper();

        protected virtual FilterHelper CreateFilterHelper() => new FilterHelper(this);
    }

    public class ServerModeDataControllerBase : BaseGridController
    {
        /// <summary>The list source that answers the controller's queries.</summary>
        public IListServer ListSourceEx { get; set; }

        /// <summary>Whether unbound columns with an expression may be sorted and queried on the server.</summary>
        protected bool AllowSortUnbound { get; set; } = true;

        /// <summary>The column as a criteria operand: its expression when unbound, else its property.</summary>
        public static CriteriaOperator DescriptorToCriteria(DataColumnInfo column) =>
            column.UnboundWithExpression ? CriteriaOperator.Parse(column.UnboundExpression) : new OperandProperty(column.Name);

        protected override FilterHelper CreateFilterHelper() => new ServerModeDataControllerFilterHelper(this);
    }

    public class ServerModeDataController : ServerModeDataControllerBase
    {
        /// <summary>Reads the bound columns again from the properties of the list source (when it lists them); unbound columns stay.</summary>
        public void RePopulateColumns()
        {
            if (!(ListSourceEx is ITypedList typedList))
                return;
            var unbound = Columns.Where(c => c.Unbound).ToList();
            Columns.Clear();
            foreach (PropertyDescriptor property in typedList.GetItemProperties(null))
                if (unbound.All(c => c.Name != property.Name))
                    Columns.Add(new DataColumnInfo(property));
            foreach (var column in unbound)
                Columns.Add(column);
        }
    }
}

namespace DevExpress.Data.Helpers
{
    /// <summary>Answers the filter queries of a data controller (the filter popup's list of values).</summary>
    public class FilterHelper
    {
        public FilterHelper(BaseGridController controller) { Controller = controller; }

        public BaseGridController Controller { get; }

        public virtual object[] GetUniqueColumnValues(DataColumnInfo columnInfo, ColumnValuesArguments args, OperationCompleted completed) => Array.Empty<object>();
    }

    /// <summary>Lists unique values by asking the server-mode list source.</summary>
    public class ServerModeDataControllerFilterHelper : FilterHelper
    {
        public ServerModeDataControllerFilterHelper(ServerModeDataControllerBase controller) : base(controller) { Controller = controller; }

        public new ServerModeDataControllerBase Controller { get; }

        public override object[] GetUniqueColumnValues(DataColumnInfo columnInfo, ColumnValuesArguments args, OperationCompleted completed)
        {
            if (args.MaxCount == 0 || columnInfo == null || Controller.ListSourceEx == null)
                return null;
            var values = Controller.ListSourceEx.GetUniqueColumnValues(ServerModeDataControllerBase.DescriptorToCriteria(columnInfo), args.MaxCount,
                UnboundCriteriaInliner.Process(args.Filter, Controller.Columns), args.IgnoreAppliedFilter);
            return args.ImplyNullLikeEmptyStringWhenFiltering ? values : values.Where(v => v != null).ToArray();
        }
    }

    /// <summary>Puts the expressions of unbound columns in place of their names, so the server can evaluate a filter on them.</summary>
    public class UnboundCriteriaInliner : ClientCriteriaVisitorBase
    {
        private readonly DataColumnInfoCollection columns;

        private UnboundCriteriaInliner(DataColumnInfoCollection columns) { this.columns = columns; }

        public static CriteriaOperator Process(CriteriaOperator filter, DataColumnInfoCollection columns) =>
            ReferenceEquals(filter, null) || columns == null ? filter : new UnboundCriteriaInliner(columns).Process(filter);

        protected override CriteriaOperator Visit(OperandProperty theOperand)
        {
            var column = columns[theOperand.PropertyName];
            return column != null && column.UnboundWithExpression ? CriteriaOperator.Parse(column.UnboundExpression) : theOperand;
        }
    }
}

namespace DevExpress.Data.Summary
{
    /// <summary>Tells the kinds of column types the summaries and filters treat apart.</summary>
    public static class SummaryItemTypeHelper
    {
        private static Type Plain(Type type) => type == null ? null : Nullable.GetUnderlyingType(type) ?? type;

        public static bool IsDateTime(Type type) => Plain(type) == typeof(DateTime) || Plain(type) == typeof(DateTimeOffset);

        public static bool IsTimeOnly(Type type) => Plain(type)?.FullName == "System.TimeOnly";
    }
}
