/*
 * Builds the distinct values offered by the grid's filter dropdown for a server-mode column.
 * DateTime columns take their own path: the column criteria may be shifted by the local base UTC
 * offset and optionally rounded to a date or time. The result is then queried from the list source
 * under the current filter. Other column types use the base logic. Any failure in the DateTime
 * path returns an empty array instead of throwing.
 */
using System;
using System.Linq;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Helpers;
using DevExpress.Data.Summary;
using DevExpress.Xpo.Helpers;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core
{
    public class ElrivioServerModeDataControllerFilterHelper : ServerModeDataControllerFilterHelper
    {
        private readonly ElrivioServerModeDataController _controller;

        public ElrivioServerModeDataControllerFilterHelper(ElrivioServerModeDataController controller) : base(controller)
        {
            _controller = controller;
        }

        // Grid Servermode custom time zone
        public override object[] GetUniqueColumnValues(DataColumnInfo columnInfo, ColumnValuesArguments args, OperationCompleted completed)
        {
            if (columnInfo.GetDataType() == typeof(DateTime))
                return GetUniqueColumnValuesForDateTime(columnInfo, args, completed);

            return base.GetUniqueColumnValues(columnInfo, args, completed);
        }

        private object[] GetUniqueColumnValuesForDateTime(DataColumnInfo columnInfo, ColumnValuesArguments args, OperationCompleted completed)
        {
            // Returns null, not an empty array, when no values are requested (MaxCount 0), when
            // there is no list source, or when there is no column.
            if (args.MaxCount == 0)
                return null;

            if (Controller.ListSourceEx == null || columnInfo == null)
                return null;

            // An unbound column is queried only when it has an expression and the controller
            // allows sorting unbound columns. Otherwise the list is empty.
            if (columnInfo.Unbound)
            {
                if (!columnInfo.UnboundWithExpression || !_controller.IsAllowSortUnbound())
                    return Array.Empty<object>();
            }

            try
            {
                // Starts from the criteria that reads the column itself. Any later wrapping builds
                // on top of it.
                var binaryOperator = ServerModeDataControllerBase.DescriptorToCriteria(columnInfo);

                var dataControllerFilterMemberInfo = columnInfo.PropertyDescriptor as XPPropertyDescriptor;
                if (dataControllerFilterMemberInfo is not null)
                {
                    // The time-zone shift applies only to persistent members whose member info
                    // reports a general DateTime value converter.
                    var elrivioMemberInfo = dataControllerFilterMemberInfo.MemberInfo.ToElrivioMemberInfo(false);
                    if (elrivioMemberInfo is not null && elrivioMemberInfo.HasGeneralDateTimeValueConverter)
                    {
                        // Uses the base offset in whole seconds, which leaves out daylight saving.
                        // Example: at UTC+7, 25200 seconds are added, so a stored 17:00 lists as
                        // 00:00 the next day. A zero offset leaves the expression untouched.
                        var baseUtcOffset = (int)TimeZoneInfo.Local.BaseUtcOffset.TotalSeconds;
                        if (TimeZoneInfo.Local.BaseUtcOffset.Ticks != 0)
                            binaryOperator = new FunctionOperator(FunctionOperatorType.AddSeconds, binaryOperator, new OperandValue(baseUtcOffset));
                    }
                }

                // Rounding wraps the already shifted expression, so date-only values reflect the
                // shifted time.
                if (args.RoundDateTime)
                    binaryOperator = ElrivioServerModeRoundingHelper.MakeDateOrTimeRounding(columnInfo.Type, binaryOperator);

                // The filter is passed through UnboundCriteriaInliner with the controller's
                // columns before the list source runs the query.
                var source = Controller.ListSourceEx.GetUniqueColumnValues(binaryOperator, args.MaxCount, UnboundCriteriaInliner.Process(args.Filter, Controller.Columns), args.IgnoreAppliedFilter);
                // Null values are dropped unless ImplyNullLikeEmptyStringWhenFiltering is set.
                return args.ImplyNullLikeEmptyStringWhenFiltering ? source : source.Where(o => o != null).ToArray();
            }
            catch
            {
                // Any exception from building or running the query gives an empty value list.
                return Array.Empty<object>();
            }
        }

        private static class ElrivioServerModeRoundingHelper
        {
            public static CriteriaOperator MakeDateOrTimeRounding(Type columnType, CriteriaOperator expression)
            {
                // DateTime columns are wrapped in GetDate and TimeOnly columns in GetTime. Every
                // other type is returned unchanged.
                if (SummaryItemTypeHelper.IsDateTime(columnType))
                    return new FunctionOperator(FunctionOperatorType.GetDate, expression);
                if (SummaryItemTypeHelper.IsTimeOnly(columnType))
                    return new FunctionOperator(FunctionOperatorType.GetTime, expression);

                return expression;
            }
        }
    }
}
