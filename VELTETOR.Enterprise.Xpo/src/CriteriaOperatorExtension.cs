using System;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise;

/// <summary>
/// Расширения для объекта <see cref="CriteriaOperator"/>
/// </summary>
public static class CriteriaOperatorExtension
{
    public static CriteriaOperator GetCriteriaOperatorForViewProperty(string criteria)
    {
        CriteriaOperator result = CriteriaOperator.Parse(criteria);
        // The exact-type check means subclasses of BinaryOperator are returned whole; only a plain
        // binary comparison is reduced to its left operand, the property.
        if (result != null && result.GetType() == typeof(BinaryOperator))
        {
            if (result is BinaryOperator binaryOperator)
            {
                result = binaryOperator.LeftOperand;
            }
        }
        return result;
    }

    /// <summary>
    /// Строка для фильтра объекта с интервалом действия
    /// </summary>
    /// <param name="validInterval">Объект с интервалом действия</param>
    /// <returns>Строка для фильтра объекта</returns>
    public static string CreateValidIntervalOverlappingCriteriaString(this IValidInterval validInterval)
    {
        return CreateValidIntervalOverlappingCriteriaString(validInterval.ValidFrom, validInterval.ValidTo);
    }

    /// <summary>
    /// Фильтр пересекающихся интервалов существующего и переданного
    /// </summary>
    /// <remarks>
    /// При парсинге даты time теряется, поэтому формируем вручную 
    /// </remarks>
    /// <param name="validInterval">Объект с интервалом действия</param>
    /// <returns>Критерий для фильтра объекта</returns>
    public static CriteriaOperator CreateValidIntervalOverlappingCriteria(this IValidInterval validInterval)
    {
        return CriteriaOperator.Parse(CreateValidIntervalOverlappingCriteriaString(validInterval.ValidFrom, validInterval.ValidTo));
    }

    /// <summary>
    /// Фильтр пересекающихся интервалов существующего и переданного
    /// </summary>
    /// <remarks>
    /// При парсинге даты time теряется, поэтому формируем вручную 
    /// </remarks>
    /// <param name="validFrom">Дата начала действия</param>
    /// <param name="validTo">Дата окончания действия</param>
    /// <returns>Критерий для фильтра объекта</returns>
    public static CriteriaOperator CreateValidIntervalOverlappingCriteria(DateTime? validFrom, DateTime? validTo)
    {
        return CriteriaOperator.Parse(CreateValidIntervalOverlappingCriteriaString(validFrom, validTo));
    }


    /// <summary>
    /// Фильтр пересекающихся интервалов существующего и переданного
    /// </summary>
    /// <remarks>
    /// При парсинге даты time теряется, поэтому формируем вручную 
    /// </remarks>
    /// <param name="validFrom">Дата начала действия</param>
    /// <param name="validTo">Дата окончания действия</param>
    /// <returns>Строка для фильтра объекта</returns>
    public static string CreateValidIntervalOverlappingCriteriaString(DateTime? validFrom, DateTime? validTo)
    {
        // With both bounds null, every object overlaps.
        string filter = "True"; //Все объекты
        if(validFrom is not null && validTo is not null)
        {

            // A null bound on the stored record counts as open-ended. The comparisons are strict,
            // so intervals that only touch at an end do not overlap: for instance 1 to 10 and 10
            // to 20. The format keeps the time down to fractions of a second.
            filter = $"(ValidFrom IS NULL or ValidFrom < #{validTo.Value.ToString("yyyy-MM-dd HH:mm:ss.ffff")}#) And (ValidTo IS NULL or #{validFrom.Value.ToString("yyyy-MM-dd HH:mm:ss.ffff")}# < ValidTo)";
        }
        else if (validFrom is not null && validTo is null)
        {
            // With only a start given, the interval runs without end; a record overlaps when it is
            // open-ended or ends after that start.
            filter = $"ValidTo IS NULL Or ValidTo > #{validFrom.Value.ToString("yyyy-MM-dd HH:mm:ss.ffff")}#";
        }
        else if (validFrom is null && validTo is not null)
        {
            // With only an end given, a record overlaps when it has no start or starts before that
            // end.
            filter = $"ValidFrom IS NULL or ValidFrom < #{validTo.Value.ToString("yyyy-MM-dd HH:mm:ss.ffff")}#";
        }
        return filter;
    }
}
