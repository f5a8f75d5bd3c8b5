#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations
{
   using System.Collections.Generic;
   using System.Linq;

   /// <summary>
   /// Collects, for one calculated summary property, the keys of the owner objects whose sums must
   /// be recalculated, together with the non-null values found for each key.
   /// </summary>
   public class TypeCalculationValues
   {
      #region Public Properties

      /// <summary>
      /// Count of distinct keys that are collected for the selected sum property.
      /// </summary>
      public int Count => KeysToSumValueDictionary.Count;

      /// <summary>
      /// Count of distinct keys that were not recalculated. You might want to limit the recalculation to a certain amount to avoid task timeout issues!
      /// </summary>
      public int CountToCalculate => KeysToCalculate.Count;

      /// <summary>
      /// The summary definition these keys and values belong to.
      /// </summary>
      public CalculatedSummaryInfo SummaryInfo { get; }

      /// <summary>
      /// Maps each distinct key to its values; a key can be present with an empty list.
      /// </summary>
      internal Dictionary<object, List<object>> KeysToSumValueDictionary { get; }
      /// <summary>
      /// Keys still waiting for recalculation. Callers remove them as they finish.
      /// </summary>
      internal HashSet<object> KeysToCalculate { get; }

      #endregion Public Properties

      #region Internal Constructors

      internal TypeCalculationValues(CalculatedSummaryInfo summaryInfo)
      {
         SummaryInfo = summaryInfo;
         KeysToSumValueDictionary = new Dictionary<object, List<object>>();
         KeysToCalculate = new HashSet<object>();
      }

      #endregion Internal Constructors

      #region Public Methods

      /// <summary>
      /// The first sighting of a key also queues it for recalculation. Later calls with the same
      /// key only append values, so the key is queued once.
      /// </summary>
      public void AddValue(object key, object value)
      {
         if (!KeysToSumValueDictionary.TryGetValue(key, out var values))
         {
            values = new List<object>();
            KeysToSumValueDictionary[key] = values;

            KeysToCalculate.Add(key);
         }

         // A null value registers the key without adding a value. AddKey relies on this to queue a
         // key with nothing to sum.
         if (value != null)
         {
            values.Add(value);
         }
      }

      public bool TryGetValue(object key, out List<object> values) => KeysToSumValueDictionary.TryGetValue(key, out values);

      /// <summary>
      /// Throws if no key is left to calculate; check CountToCalculate first. A HashSet has no
      /// guaranteed order, so "first" is just whichever key enumerates first.
      /// </summary>
      public object FirstKeyToCalculate() => KeysToCalculate.ElementAt(0);

      #endregion Public Methods
   }
}
