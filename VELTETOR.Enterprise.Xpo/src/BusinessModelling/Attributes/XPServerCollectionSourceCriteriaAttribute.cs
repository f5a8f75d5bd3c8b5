#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using DevExpress.Xpo.Metadata;
   using VELTETOR.Enterprise.Xpo;
   using VELTETOR.Utils;
   using System;

   /// <summary>
   /// Custom Criteria for an Collection... This is not works 100% reliably right now...
   /// So use with care and don't rely strongly on it. The reason is that there is a limitation within xpo.
   /// Never do a <see cref="ElrivioBaseObject.Save"/> on an object that contains collections that are filtered.
   /// This destroys the filtered collection on the server side when the ObjectSpace.CanCommitObjectSpace change event is called!
   /// It does not save the collection to the database! So please do never use a filtered collection just to edit it!
   /// </summary>
   [AttributeUsage(AttributeTargets.Property)]
   public sealed class XPServerCollectionSourceCriteriaAttribute : Attribute
   {
      #region Public Fields

      /// <summary>
      /// Name used to look up this attribute's criteria.
      /// </summary>
      public const string Key = "XPServerCollectionSourceCriteriaAttribute";

      #endregion Public Fields

      #region Public Properties

      public string Criteria { get; private set; }

      #endregion Public Properties

      #region Public Constructors

      /// <summary>
      /// The template may contain the placeholders {ClassType}, {Key}, {Guid} and {0}, which
      /// ComposeCriteria fills in.
      /// </summary>
      public XPServerCollectionSourceCriteriaAttribute(string criteria)
      {
         Criteria = criteria;
      }

      #endregion Public Constructors

      #region Public Methods

      /// <summary>
      /// Fills the template placeholders from the master object. Replacements run in a fixed order:
      /// {ClassType}, then {Key}, then {Guid}, and string.Format last. Any other brace in the
      /// template makes string.Format throw when {0} is present.
      /// </summary>
      public static string ComposeCriteria(string criteriaTemplate, ElrivioBaseObject masterObject)
      {
         ElrivioArgumentException.ThrowIfNull(masterObject);
         ElrivioArgumentException.ThrowIfNull(masterObject.ClassInfo);

         if (masterObject.ClassInfo.KeyProperty == null)
         {
            throw new InvalidOperationException($"Type '{masterObject.ClassInfo.ClassType.FullName}' does not have a key property in the XPClassInfo!");
         }

         var val = masterObject.ClassInfo.KeyProperty.GetValue(masterObject);

         if (criteriaTemplate.Contains("{ClassType}"))
         {
            var ty = BusinessModelType.Get(masterObject.ClassInfo.ClassType);
            criteriaTemplate = criteriaTemplate.Replace("{ClassType}", ty.ToCriteriaString());
         }

         if (criteriaTemplate.Contains("{Key}"))
         {
            criteriaTemplate = criteriaTemplate.Replace("{Key}", EscapeIfFormatted(criteriaTemplate, GetKeyString(val)));
         }

         if (criteriaTemplate.Contains("{Guid}"))
         {
            // {Guid} can only be resolved for objects that implement IGuidIdentifiedObject; any
            // other object throws.
            if (masterObject is not IGuidIdentifiedObject obj)
            {
               throw new InvalidOperationException($"Object '{masterObject}' must implement IGuidIdentifiedObject if {{Guid}} is used in the server criteria!");
            }

            criteriaTemplate = criteriaTemplate.Replace("{Guid}", EscapeIfFormatted(criteriaTemplate, GetKeyString(obj.Guid)));
         }

         if (criteriaTemplate.Contains("{0}"))
         {
            // Uses the raw key value formatted for the current culture, not the GetKeyString form.
            criteriaTemplate = string.Format(criteriaTemplate, val);
         }

         return criteriaTemplate;
      }

      /// <summary>
      /// Builds the criteria with dummy values so the template can be checked without a real master
      /// object. The key becomes 1 and the Guid is a fresh random one.
      /// </summary>
      public static string ComposeTestCriteria(string criteriaTemplate, Type type)
      {
         if (criteriaTemplate.Contains("{ClassType}"))
         {
            criteriaTemplate = criteriaTemplate.Replace("{ClassType}", BusinessModelType.Get(type).ToCriteriaString());
         }

         if (criteriaTemplate.Contains("{Key}"))
         {
            criteriaTemplate = criteriaTemplate.Replace("{Key}", "1");
         }

         if (criteriaTemplate.Contains("{Guid}"))
         {
            criteriaTemplate = criteriaTemplate.Replace("{Guid}", EscapeIfFormatted(criteriaTemplate, $"{{{Guid.NewGuid()}}}"));//without brackets, no criteria command will match CriteriaOperator.Parse
         }

         if (criteriaTemplate.Contains("{0}"))
         {
            criteriaTemplate = string.Format(criteriaTemplate, 1);
         }

         return criteriaTemplate;
      }

      #endregion Public Methods

      #region Private Methods

      /// <summary>
      /// Doubles braces in an inserted value when the template is later passed to string.Format.
      /// </summary>
      private static string EscapeIfFormatted(string criteriaTemplate, string value)
      {
         return criteriaTemplate.Contains("{0}") ? value.Replace("{", "{{").Replace("}", "}}") : value;
      }

      /// <summary>
      /// Integer keys are formatted without culture-specific formatting. A Guid is wrapped in
      /// braces, as in {xxxxxxxx-...}, so that CriteriaOperator.Parse reads it as a Guid literal.
      /// </summary>
      private static string GetKeyString(object obj)
      {
         if (obj is int i)
         {
            return i.ToString();
         }

         if (obj is short s)
         {
            return s.ToString();
         }

         if (obj is long l)
         {
            return l.ToString();
         }

         if (obj is Guid g)
         {
            return $"{{{g}}}";
         }

         return obj.ToString();
      }

      #endregion Private Methods
   }
}
