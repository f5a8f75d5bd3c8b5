/*
 * Holds the readings that one named input passes to a function node script, plus an optional
 * earlier value and a separate window list. Callers fill Values and then call CalculateProperties,
 * so that HasValue, FirstValue and LastValue match the list; GetAllValues and GetDetail read
 * Values directly.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Scripting;

public class FunctionNodeInputParameter(string code)
{
   public string Code { get; } = code;
   public bool IsMainInput { get; internal set; }
   public List<ISignalValue> Values { get; set; } = [];
   public ISignalValue? PrecedingValue { get; set; }
   public List<ISignalValue> FloatingWindowValues { get; } = [];
   public bool HasValue { get; set; }

   public double LastValue
   {
      get
      {
         if (!HasValue)
         {
            throw new InvalidOperationException("Script input does not have any Value! You cannot get LastValue!");
         }

         return _lastValue!.Value;
      }
   }

   public double FirstValue
   {
      get
      {
         if (!HasValue)
         {
            throw new InvalidOperationException("Script input does not have any Value! You cannot get FirstValue!");
         }

         return _firstValue!.Value;
      }
   }

   private double? _lastValue;
   private double? _firstValue;

   /// <summary>
   /// Caches both ends of Values, so FirstValue and LastValue do not see later changes to Values
   /// until this runs again. With an empty list it clears HasValue and leaves the old cached
   /// numbers untouched.
   /// </summary>
   public void CalculateProperties()
   {
      HasValue = Values.Count > 0;
      if (HasValue)
      {
         _firstValue = Values[0].Value;
         _lastValue = Values[^1].Value;
      }
   }

   public IEnumerable<double> GetAllValues(bool includePreceding = false)
   {
      var result = Values.Select(i => i.Value);
      if (includePreceding && PrecedingValue is not null)
      {
         // The preceding value is appended after Values; repeated readings are all kept.
         result = result.Concat(PrecedingValue.ToEnumerable().Select(i => i.Value));
      }

      return result;
   }

   /// <summary>
   /// The prefix is an asterisk for the main input and a space otherwise, so that codes line up.
   /// For example, main input T with a last reading of 2.5 gives "*T::LastValue(2.5;
   /// &lt;timestamp&gt;)".
   /// </summary>
   public string GetDetail()
   {
      var mainInputPrefix = IsMainInput ? "*" : " ";
      if (Values.Count > 0)
      {
         var value = Values[^1];
         return $"{mainInputPrefix}{Code}::LastValue({value.Value}; {value.Timestamp:G})";
      }
      else
      {
         return $"{mainInputPrefix}{Code}::EMPTY INPUT";
      }
   }
}
