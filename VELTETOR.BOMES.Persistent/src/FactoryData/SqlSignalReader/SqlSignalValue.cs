/*
 * A single named numeric reading with a timestamp, created directly or from a database row by
 * Parse. It can be handed to DotLiquid templates, where it renders as its ToString text. The
 * static names give the lowercase property names "code", "timestamp" and "value".
 */
using System.Data.Common;
using System.Data;
using VELTETOR.Utils.Converters;
using DotLiquid;
using VELTETOR.Utils;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.FactoryData.SqlSignalReader;

public class SqlSignalValue : ISignalValue, ILiquidizable
{
   public static string CodePropertyName { get; } = nameof(Code).ToLowerInvariant();
   public static string TimestampPropertyName { get; } = nameof(Timestamp).ToLowerInvariant();
   public static string ValuePropertyName { get; } = nameof(Value).ToLowerInvariant();

   public string Code { get; }
   public double Value { get; }
   public DateTime Timestamp { get; }

   public SqlSignalValue(string outputCode, double value, DateTime? timestamp = null)
   {
      ElrivioArgumentException.ThrowIfNullOrWhiteSpace(outputCode);

      Code = outputCode;
      Value = value;
      // A missing timestamp means the construction time, taken from DateTimeProvider.
      Timestamp = timestamp ?? DateTimeProvider.Now;
   }

   public override string ToString()
   {
      // N3 gives three decimals with current-culture separators, so 1234.5 prints as 1,234.500
      // under en-US.
      return $"{Code};{Value:N3};{Timestamp:G}";
   }

   /// <summary>
   /// Reads columns by index and treats null and DBNull as missing. A missing code or value throws
   /// InvalidOperationException. A null timestampIndex or an empty timestamp cell falls back to
   /// DateTimeProvider.Now.
   /// </summary>
   public static SqlSignalValue? Parse(IDataRecord row, int codeIndex, int valueIndex, int? timestampIndex)
   {
      ElrivioArgumentException.ThrowIfNull(row);

      string? code = null;
      double? value = null;
      DateTime? timeStamp = null;
      var codeObject = row.GetValue(codeIndex);
      if (codeObject is not null and not DBNull)
      {
         code = codeObject.ToString();
      }

      var valueObject = row.GetValue(valueIndex);
      if (valueObject is not null and not DBNull)
      {
         value = DefaultConverter.ConvertToTypeFromNotNull<double>(valueObject);
      }

      if (timestampIndex is not null)
      {
         var timestampObject = row.GetValue(timestampIndex.Value);
         if (timestampObject is not null and not DBNull)
         {
            var storedDate = DefaultConverter.ConvertToTypeFromNotNull<DateTime>(timestampObject);
            // ToLocalTime treats a DateTime of Unspecified kind as UTC, so stored times count as
            // UTC unless their kind says otherwise.
            timeStamp = storedDate.ToLocalTime();
         }
      }
      timeStamp ??= DateTimeProvider.Now;

      if (string.IsNullOrWhiteSpace(code))
      {
         throw new InvalidOperationException("SQL select returned null or empty Code!");
      }
      if (value is null)
      {
         throw new InvalidOperationException("SQL select returned null Value!");
      }

      ElrivioArgumentException.ThrowIfNullOrWhiteSpace(code);
      return new SqlSignalValue(code, value.Value, timeStamp);
   }

   public object ToLiquid() => ToString()!;
}
