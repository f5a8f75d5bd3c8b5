#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations.Validation
{
   using DevExpress.Data.Filtering;
   using DevExpress.Xpo;
   using DevExpress.Xpo.Metadata;
   using DevExpress.Xpo.Metadata.Helpers;
   using VELTETOR.Enterprise.Xpo;
   using VELTETOR.Utils;
   using System;
   using System.Collections.Generic;

   /// <summary>
   /// Validates all the calculated summaries (CalculatedSummaryInfo)
   /// and finds any invalid calculated properties
   /// </summary>
   public class CalculatedPropertyValidator
   {
      #region Public Methods

      /// <summary>
      /// Returns one table per persistent class, including classes with no mismatches, whose Rows
      /// are empty.
      /// </summary>
      public ICollection<InvalidCalculationTable> ValidateAllTables(IElrivioSession session)
      {
         var resultList = new List<InvalidCalculationTable>();

         foreach (XPClassInfo classInfo in session.Session.Dictionary.Classes)
         {
            //don't want to check the 'intermediate' xpo tables
            if (classInfo.IsPersistent &&
                classInfo.ClassType.Name != "ModuleInfo" &&
                !typeof(IntermediateObject).IsAssignableFrom(classInfo.ClassType))
            {
               var table = ValidateTable(session, classInfo.ClassType);
               resultList.Add(table);
            }
         }

         return resultList;
      }

      /// <summary>
      /// Looks up the type info from the cache and forwards to the type-info overload.
      /// </summary>
      public InvalidCalculationTable ValidateTable(IElrivioSession session, Type type)
      {
         var typeInfo = XpoCache.FindTypeInfo(type);
         return ValidateTable(session, typeInfo);
      }

      /// <summary>
      /// Non-persistent types return an empty table, and so do types without calculated summaries.
      /// </summary>
      public InvalidCalculationTable ValidateTable(IElrivioSession session, ElrivioTypeInfo typeInfo)
      {
         ElrivioArgumentException.ThrowIfNull(session);
         ElrivioArgumentException.ThrowIfNull(typeInfo);

         var result = new InvalidCalculationTable(typeInfo);

         if (typeInfo.IsPersistent)
         {
            foreach (var memberInfo in typeInfo.GetMembers())
            {
               if (memberInfo.CalculatedPropertyInfo is CalculatedSummaryInfo summaryInfo)
                  {
                  var rows = ValidateProperty(session, summaryInfo);
                  result.Rows.AddRange(rows);
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Lists the owner rows whose stored value differs from a freshly computed sum. The
      /// comparison runs as one server-side XPView query.
      /// </summary>
      public List<InvalidCalculationRow> ValidateProperty(IElrivioSession session, CalculatedSummaryInfo calculatedProperty)
      {
         ElrivioArgumentException.ThrowIfNull(session);
         ElrivioArgumentException.ThrowIfNull(calculatedProperty);

         var result = new List<InvalidCalculationRow>();

         var owner = calculatedProperty.OwnerMemberInfo.XPMemberInfo.Owner;

         //this is a bit difficult
         // we need to create a criteria condition which selects not at least one
         // property where the calculated value is different to the actual saved value

         //we need create an XPView on the calculatedions source property owner
         using (var view = new XPView(session.Session, owner))
         {
            // Stays null if there are no source attributes. It is then used below as a property
            // and criteria expression.
            CriteriaOperator correctCriteria = null;

            //build the correct value criteria for all source attributes
            foreach (var calc in calculatedProperty.GetSummarySourceAttributes())
            {
               var before = new List<string>();
               var after = new List<string>();
               var afterPrefix = string.Empty;
               var closing = string.Empty;

               //as we have to calculate with something like 'Sum(Source1.Collection1.Collection2.Value)'
               //we have to check for the last occurence of the list... then
               var endOfFirstCollection = false;
               // Splits the path after its first collection. For the path A.Items.Lines.Value,
               // before is [A, Items] and after is [Lines, Value], which gives
               // "A.Items.Sum(Lines.Value)".
               foreach (var element in calc.Source.MemberPath)
               {
                  if (!endOfFirstCollection)
                  {
                     before.Add(element.Original.Name);
                     // Only the first collection splits the path; any later collections become
                     // nested Sum calls inside the Sum argument.
                     endOfFirstCollection = element.IsCollection;
                  }
                  else
                  {
                     after.Add(element.Original.Name);
                     if (element.IsCollection)
                     {
                        afterPrefix += string.Join(".", after) + ".Sum(";
                        closing += ")";
                        after.Clear();
                     }
                  }
               }

               // If no element is a collection, after stays empty and the string ends in ".Sum()".
               var critString = $"{string.Join(".", before)}.Sum({afterPrefix}{string.Join(".", after)}{closing})";
               var critCO = CriteriaOperator.Parse(critString);

               if (correctCriteria == null)
               {
                  correctCriteria = critCO;
               }
               else
               {
                  // Several sources are added together, so the correct value is Sum1 + Sum2 + ....
                  correctCriteria = new BinaryOperator(correctCriteria, critCO, BinaryOperatorType.Plus);
               }
            }

            var actualIdProperty = calculatedProperty.OwnerMemberInfo.Name;
            var actualCriteria = CriteriaOperator.Parse(actualIdProperty);

            //add the key
            view.AddProperty("Id", calculatedProperty.OwnerMemberInfo.Owner.XPClassInfo.KeyProperty.Name, false, true, SortDirection.None);
            //add the actual value
            view.AddProperty("ActualValue", actualCriteria, false, true, SortDirection.None);
            //add the correct value
            view.AddProperty("CorrectValue", correctCriteria, false, true, SortDirection.None);

            //add the filter where the actaul value differs from the correct value
            view.Criteria = new BinaryOperator(
               new FunctionOperator(FunctionOperatorType.IsNull, actualCriteria, new OperandValue(0)),
               new FunctionOperator(FunctionOperatorType.IsNull, correctCriteria, new OperandValue(0)),
               BinaryOperatorType.NotEqual);
            // The view stores the key as "Id", and the cast assumes an int key; a key of another
            // type throws when it is cast.
            foreach (ViewRecord record in view)
            {
               var cr = new InvalidCalculationRow()
               {
                  Id = (int)record["Id"],
                  ActualValue = record["ActualValue"]?.ToString(),
                  CorrectValue = record["CorrectValue"]?.ToString(),
                  PropertyName = actualIdProperty
               };
               result.Add(cr);
            }
         }

         return result;
      }

      #endregion Public Methods
   }

   /// <summary>
   /// One owner row where the stored value and the computed value disagree. Both values are kept as
   /// strings.
   /// </summary>
   public class InvalidCalculationRow
   {
      #region Public Properties

      public int Id { get; set; }
      public string PropertyName { get; set; }
      public string ActualValue { get; set; }
      public string CorrectValue { get; set; }

      #endregion Public Properties
   }

   /// <summary>
   /// The mismatches found for one type.
   /// </summary>
   public class InvalidCalculationTable
   {
      #region Internal Constructors

      internal InvalidCalculationTable(ElrivioTypeInfo typeInfo)
      {
         TypeInfo = typeInfo;
         Rows = [];
      }

      #endregion Internal Constructors

      #region Public Properties

      public ElrivioTypeInfo TypeInfo { get; }
      public List<InvalidCalculationRow> Rows { get; }

      #endregion Public Properties
   }
}
