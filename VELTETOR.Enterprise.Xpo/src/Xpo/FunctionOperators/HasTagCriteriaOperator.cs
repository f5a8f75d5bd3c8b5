/*
 * Tests whether a tag collection holds a given tag and is registered as the criteria function
 * HasTag. Evaluate works in memory on a TagCollection or on its string form. Format turns the same
 * call into a LIKE pattern for SQL Server, PostgreSQL or SQLite, which finds the lowercased tag
 * between '|' characters in the stored column. Both take exactly two operands: the tags property
 * first and a non-blank tag second.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   public class HasTagCriteriaOperator : ICustomFunctionOperatorFormattable
   {
      public static string OperatorName { get { return "HasTag"; } }

      public string Name
      {
         get { return OperatorName; }
      }

      static HasTagCriteriaOperator()
      {
         if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
            CriteriaOperator.RegisterCustomFunction(new HasTagCriteriaOperator());
      }

      public Type ResultType(params Type[] operands)
      {
         return typeof(Boolean);
      }


      public object Evaluate(params object[] operands)
      {
         if (operands == null || operands.Length != 2)
            throw new ArgumentException("HasTagOperator must have two Operands. First is Name of tag property in db ([Tags]) second is value of tag!", "operands");

         // A string first operand is parsed into a TagCollection; any other type leaves tags null,
         // and the result is then false rather than an error.
         var tags = operands[0] as TagCollection;
         if (tags == null)
         {
            var tagsAsString = operands[0] as string;
            if (tagsAsString != null) tags = new TagCollection(tagsAsString, null);
         }

         var tag = operands[1] as string;
         if (string.IsNullOrWhiteSpace(tag))
            throw new ArgumentException("Argument for tag cannot be null or white space!");

         // The tag is lowercased with the invariant culture before lookup, so 'Urgent' matches
         // only if Items holds 'urgent'.
         return tags != null ? tags.Items.Contains(tag.ToLowerInvariant()) : false;
      }


      public string Format(Type providerType, params string[] operands)
      {
         if (operands == null || operands.Length != 2)
            throw new ArgumentException("HasTagOperator must have two Operands. First is Name of tag property in db ([Tags]) second is value of tag!", "operands");

         if (string.IsNullOrWhiteSpace(operands[1]))
            throw new ArgumentException("Argument for tag cannot be null or white space!");

         string result = null;
         if (typeof(MSSqlConnectionProvider).IsAssignableFrom(providerType) ||
            typeof(PostgreSqlConnectionProvider).IsAssignableFrom(providerType) ||
            typeof(SQLiteConnectionProvider).IsAssignableFrom(providerType))
         {
            var sb = new StringBuilder(100);
            var propertyName = operands[0];
            var textToSearch = operands[1];
            // Operand 1 is a quoted SQL literal. For 'Urgent' the start is 1 and the end is 7, and
            // the loop builds '%|urgent|%', keeping both quotes and lowering every character after
            // the first.
            var searchTextStartPosition = textToSearch.IndexOf('\'') + 1;
            var searchTextEndPosition = textToSearch.LastIndexOf('\'');

            for (int i = 0; i < textToSearch.Length; i++)
            {
               if (i == searchTextStartPosition)
               {
                  sb.Append('%');
                  sb.Append('|');
               }
               else if (i == searchTextEndPosition)
               {
                  //tag nesmi byt na konci samostatne (bez dalsich znaku v HasTag.<tag>.Ok)
                  sb.Append('|');
                  sb.Append('%');
               }

               var curChar = textToSearch[i];
               // Index 0 is the opening quote and is left as is; char.ToLower follows the current
               // culture, unlike the invariant lowering in Evaluate.
               if (i > 0)
               {
                  curChar = char.ToLower(curChar);
               }
               sb.Append(curChar);
            }

            string operatorString = "LIKE";
            if (typeof(PostgreSqlConnectionProvider).IsAssignableFrom(providerType))
            {
               // On PostgreSQL both sides go through unaccent, and ilike is used, so the match
               // also ignores accents and case; the column is given the default collation first.
               propertyName = $"unaccent({propertyName} COLLATE pg_catalog.\"default\")";
               operatorString = "ilikE";
               sb.Append(')');
               sb.Insert(0, "unaccent(");
            }

            // On SQL Server or SQLite this gives, for example, [Tags] LIKE '%|urgent|%'.
            result = $"{propertyName} {operatorString} {sb.ToString()}";
         }
         else
         {
            throw new NotSupportedException("Format provider '" + providerType.FullName + "' is not supported.");
         }

         return result;
      }

      public static void Register()
      {
      }
   }
}
