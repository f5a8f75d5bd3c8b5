using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xpo.Data.Filtering
{
    /// <summary>
    /// Класс служит для разбиение информации об оригинальных CriteriaOperator на группы для выполнения условия In.
    /// Вследствии этого в результирующем запросе будет разбиваться In на нужное нам количество групп.
    /// </summary>
    public class CriteriaOperatorBatch
    {
        /// <summary>
        /// Duplicates are dropped by the set, so a repeated operator does not count toward
        /// batchSize.
        /// </summary>
        public HashSet<CriteriaOperator> Operators
        {
            get;
        }

        public bool HasNullOperator
        {
            get; private set;
        }

        public CriteriaOperatorBatch()
        {
            Operators = new HashSet<CriteriaOperator>();
        }

        public static IEnumerable<CriteriaOperatorBatch> CreateCriteriaOperatorBatch(IEnumerable<CriteriaOperator> operators, int batchSize, bool hasNullOperator)
        {
            // This is an iterator method, so the check runs on the first MoveNext, not when the
            // method is called.
            if (batchSize <= 0)
            {
                throw new ArgumentException("Batch size must be greater than 0");
            }
            // Определяем группу для результирующего запроса
            CriteriaOperatorBatch operatorBatch = new CriteriaOperatorBatch();
            // Only the first batch carries the null flag. Later batches start with it false.
            operatorBatch.HasNullOperator = hasNullOperator;
            foreach (var theOperator in operators)
            {
                operatorBatch.Operators.Add(theOperator);
                if (operatorBatch.Operators.Count == batchSize)
                {
                    // Возвращаем группу, которую мы сформировали
                    yield return operatorBatch;
                    operatorBatch = new CriteriaOperatorBatch();
                }
            }

            // An empty batch is yielded only when nothing was yielded yet and hasNullOperator is
            // true. Example: 5 distinct operators with size 2 give batches of 2, 2 and 1.
            if (operatorBatch.Operators.Count > 0 || (hasNullOperator && operatorBatch.HasNullOperator))
            {
                // Возвращаем группу, которую мы сформировали в случае наличии в ней CriteriaOperator
                // будем к ней добавлять запись CriteriaOperator NULL
                yield return operatorBatch;
            }
        }
    }
}
