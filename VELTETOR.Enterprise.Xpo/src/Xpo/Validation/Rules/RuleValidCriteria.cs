/*
 * Checks that a string property holds a criteria expression that parses and validates against a
 * target type. The constructor checks the configuration up front and throws
 * InvalidOperationException on any inconsistency. It also records where the target type comes
 * from. TypeSource Type fixes one type in _typeInfo. CriteriaOptions and Property point to a
 * member in _memberInfo whose value on each object is a Type or a BusinessModelType. ValidateValue
 * reads the string, resolves the type through GetCriteriaType, then parses and validates the
 * expression through the object's session. The attribute declares the rule on a property, and its
 * wrapper properties fill the RuleValidCriteriaProperties that the constructor reads.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo.Localization;
using System;

namespace VELTETOR.Enterprise.Xpo.Validation.Rules
{
    /// <summary>
    /// Rule ValidCriteria.
    /// </summary>
    /// <remarks>
    /// Given property (string) must be valid criteria.
    /// </remarks>
    public class RuleValidCriteria : RulePropertyValue<object>
    {
        #region Fields

        /// <summary>
        /// Appended to each configuration error the constructor throws, so the message points to
        /// the rule's documentation.
        /// </summary>
        public const string DOCUMENTATINO_URL = "https://docs.example/validation/rule-valid-criteria";

        /// <summary>
        /// Set only when TypeSource is CriteriaOptions. It provides the name of the member that
        /// holds the criteria's object type.
        /// </summary>
        private CriteriaOptionsAttribute _criteriaOptions;

        /// <summary>
        /// Set only for TypeSource Type. When it is set, GetCriteriaType returns its Type and never
        /// reads _memberInfo.
        /// </summary>
        private ElrivioTypeInfo _typeInfo;

        /// <summary>
        /// A member of the owning type whose per-object value names the criteria type. It is set
        /// for the CriteriaOptions and Property sources.
        /// </summary>
        private ElrivioMemberInfo _memberInfo;

        #endregion

        #region Properties

        public ElrivioMemberInfo ElrivioTargetMember { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RuleValidCriteria"/> class.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <exception cref="System.InvalidOperationException"></exception>
        public RuleValidCriteria(RuleValidCriteriaProperties properties) : base(properties)
        {
            // A missing TargetMember yields null here, so the single check below covers both a
            // missing member and a failed conversion.
            ElrivioTargetMember = TargetMember?.ToElrivioMemberInfo(true);

            if (ElrivioTargetMember == null)
            {
                throw new InvalidOperationException($"Member '{properties.TargetPropertyName}' was not found in the type {properties.TargetType}");
            }

            // The rule reads the value as a string in ValidateValue, so any other member type is
            // rejected at construction.
            if (ElrivioTargetMember.MemberType != typeof(string))
            {
                throw new InvalidOperationException($"RuleValidCriteria is applicable only for string properties! Member: {TargetMember.Name}, Type: {properties.TargetType}, Documentation: {DOCUMENTATINO_URL}");
            }

            // Exactly one source branch runs. If TypeSource matches none of them, both _typeInfo
            // and _memberInfo stay null, and GetCriteriaType falls back to PersistentBase.
            if (properties.TypeSource == RuleValidCriteriaSource.CriteriaOptions)
            {
                _criteriaOptions = ElrivioTargetMember.FindAttribute<CriteriaOptionsAttribute>();

                if (_criteriaOptions == null)
                {
                    throw new InvalidOperationException($"RuleValidCriteria has TypeSource 'CriteriaOptions', but property does not have a CriteriaOptions attribute! Member: {TargetMember.Name}, Type: {properties.TargetType}, Documentation: {DOCUMENTATINO_URL}");
                }

                // The attribute must name the member that carries the object type. A blank name is
                // rejected before any lookup.
                if (string.IsNullOrWhiteSpace(_criteriaOptions.ObjectTypeMemberName))
                {
                    throw new InvalidOperationException($"RuleValidCriteria has TypeSource 'CriteriaOptions', but criteriaOptions.ObjectTypeMemberName is empty! Member: {TargetMember.Name}, Type: {properties.TargetType}, Documentation: {DOCUMENTATINO_URL}");
                }

                // The member is searched on the type that owns the target property. The property
                // pattern also binds the member's type to mt for the check below.
                var m = ElrivioTargetMember.Owner.FindMember(_criteriaOptions.ObjectTypeMemberName, false);
                if (m != null && m is { MemberType: var mt })
                {
                    _memberInfo = m;

                    // Only members typed as System.Type or BusinessModelType are accepted, because
                    // GetCriteriaType can turn only those values into a Type.
                    if (mt != typeof(Type) && mt != typeof(BusinessModelType))
                    {
                        throw new InvalidOperationException($"RuleValidCriteria has TypeSource 'CriteriaOptions', but the property '{_criteriaOptions.ObjectTypeMemberName}' must be of type System.Type or BusinessModelType! Member: {TargetMember.Name}, Type: {properties.TargetType}, Documentation: {DOCUMENTATINO_URL}");
                    }
                }
                else
                {
                    throw new InvalidOperationException($"RuleValidCriteria has TypeSource 'CriteriaOptions', but the property '{_criteriaOptions.ObjectTypeMemberName}' was not found! Member: {TargetMember.Name}, Type: {properties.TargetType}, Documentation: {DOCUMENTATINO_URL}");
                }
            }
            else if (properties.TypeSource == RuleValidCriteriaSource.Type)
            {
                if (string.IsNullOrWhiteSpace(properties.TypeSourceValue))
                {
                    throw new InvalidOperationException($"RuleValidCriteria has TypeSource 'Type', but TypeSourceValue is empty! Member: {TargetMember.Name}, Type: {properties.TargetType}, Documentation: {DOCUMENTATINO_URL}");
                }


                // The type name is first resolved through XpoCache against the default XPO data
                // layer. Only if that fails is FindTypeInfo tried, and the first hit wins.
                var xpoTypeInfo = XpoCache.FindTypeByName(properties.TypeSourceValue, XpoDefault.DataLayer);
                if (xpoTypeInfo != null)
                {
                    _typeInfo = xpoTypeInfo;
                }
                else
                {
                    var elrivioTypeInfo = XpoCache.FindTypeInfo(properties.TypeSourceValue, false);
                    if (elrivioTypeInfo != null)
                    {
                        _typeInfo = elrivioTypeInfo;
                    }
                    else
                    {
                        throw new InvalidOperationException($"RuleValidCriteria has TypeSource 'Type', but type '{properties.TypeSourceValue}' was not found! Member: {TargetMember.Name}, Type: {properties.TargetType}, Documentation: {DOCUMENTATINO_URL}");
                    }
                }
            }
            else if (properties.TypeSource == RuleValidCriteriaSource.Property)
            {
                if (string.IsNullOrWhiteSpace(properties.TypeSourceValue))
                {
                    throw new InvalidOperationException($"RuleValidCriteria has TypeSource 'Property', but TypeSourceValue is empty! Member: {TargetMember.Name}, Type: {properties.TargetType}, Documentation: {DOCUMENTATINO_URL}");
                }

                // This branch works like the CriteriaOptions branch, but the member name comes
                // directly from TypeSourceValue.
                var m = ElrivioTargetMember.Owner.FindMember(properties.TypeSourceValue, false);
                if (m != null && m is { MemberType: var mt })
                {
                    _memberInfo = m;

                    if (mt != typeof(Type) && mt != typeof(BusinessModelType))
                    {
                        throw new InvalidOperationException($"RuleValidCriteria has TypeSource 'Property', but the property '{properties.TypeSourceValue}' must be of type System.Type or BusinessModelType! Member: {TargetMember.Name}, Type: {properties.TargetType}, Documentation: {DOCUMENTATINO_URL}");
                    }
                }
                else
                {
                    throw new InvalidOperationException($"RuleValidCriteria has TypeSource 'Property', but the property '{properties.TypeSourceValue}' was not found! Member: {TargetMember.Name}, Type: {properties.TargetType}, Documentation: {DOCUMENTATINO_URL}");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the specified value is valid.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="errorMessageTemplate">The error message template.</param>
        protected override bool IsValueValid(object value, out string errorMessageTemplate)
        {
            // We do not want to validate only single property. When the ValidCriteria rule is evaluated,
            // objectspace will validate all rules on Type ElrivioBusinessObject.
            return ValidateValue(null, out errorMessageTemplate);
        }

        /// <summary>
        /// A null, empty, or whitespace value counts as valid, so an unset criteria passes. For
        /// example, "Amount &gt; 10" is parsed and then validated against the resolved type.
        /// </summary>
        public bool ValidateValue(IElrivioObject obj, out string errorMessageTemplate)
        {
            if (obj == null)
            {
                throw new NotSupportedException("Object cannot be null - ESENT needs to handle this");
            }

            var value = ElrivioTargetMember.GetValue(obj) as string;
            // The custom message template is set before any checks and stays in the out parameter
            // even when the method returns true. It is replaced only on failure.
            errorMessageTemplate = Properties.CustomMessageTemplate;
            if (!string.IsNullOrWhiteSpace(value))
            {
                try
                {
                    // Type resolution sits inside the try block, so an exception while reading the
                    // type member is also reported as invalid criteria.
                    Type criteriaType = GetCriteriaType(obj);
                    CriteriaOperator critOp =
                        obj.ElrivioSession.Session.ParseCriteriaSafely(value, true);
                    obj.ElrivioSession.Session.ValidateCriteria(criteriaType, critOp, true);
                }
                catch (Exception e)
                {
                    // Braces in the exception text are replaced with brackets, so they cannot be
                    // taken for placeholders when the returned template is formatted. For example,
                    // "{x}" becomes "[x]".
                    errorMessageTemplate = string.Format(LocalizationResource.CriteriaIsInvalid0, e.Message?.Replace("{", "[").Replace("}", "]"));
                    return false;
                }

                return true;
            }
            return true;
        }

        /// <summary>
        /// The type is resolved in this order: the fixed _typeInfo type, then a Type held by the
        /// member, then a BusinessModelType's SystemType. Failing all of these, the result is
        /// PersistentBase. For example, a BusinessModelType whose SystemType is null resolves to
        /// PersistentBase.
        /// </summary>
        private Type GetCriteriaType(IElrivioObject obj)
        {
            if (_typeInfo != null)
            {
                return _typeInfo.Type;
            }

            // Without a type member, member is null, and the method falls through to
            // PersistentBase.
            var member = _memberInfo?.GetValue(obj);

            if (member is Type type)
            {
                return type;
            }

            if (member is BusinessModelType businessModelType)
            {
                return businessModelType.SystemType ?? typeof(PersistentBase);
            }

            return typeof(PersistentBase);
        }

        #endregion
    }

    public class RuleValidCriteriaAttribute : RuleBaseAttribute
    {
        #region Fields

        public const string DOCUMENTATINO_URL = "https://docs.example/validation/rule-valid-criteria";

        #endregion

        #region Properties

        /// <summary>
        /// PropertiesType below names RuleValidCriteriaProperties, and this cast gives the wrapper
        /// properties typed access to the base properties object.
        /// </summary>
        protected RuleValidCriteriaProperties Properties => (RuleValidCriteriaProperties)base.Properties;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleValidCriteriaAttribute"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="targetContextIDs">Contexts used to indicates in which views the rule will be used. A null string indicates that the rule will be used in any view.</param>
        public RuleValidCriteriaAttribute(string id, string targetContextIDs) : base(id, targetContextIDs)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RuleValidCriteriaAttribute"/> class for the given default contexts.
        /// </summary>
        public RuleValidCriteriaAttribute(string id, DefaultContexts targetContexts) : base(id, targetContexts)
        {
        }

        /// <summary>
        /// A rule without an identifier, checked on save against the type its property's CriteriaOptions names.
        /// </summary>
        public RuleValidCriteriaAttribute() : base(null, DefaultContexts.Save)
        {
            // This constructor overrides the declared default of Type, so a bare attribute takes
            // its type from the property's CriteriaOptions attribute.
            TypeSource = RuleValidCriteriaSource.CriteriaOptions;
        }
        #endregion

        #region Protected Methods
        protected override Type RuleType
        {
            get { return typeof(RuleValidCriteria); }
        }

        protected override Type PropertiesType
        {
            get { return typeof(RuleValidCriteriaProperties); }
        }
        #endregion


        #region Public Properties (Wrappers)

        /// <summary>
        /// DefaultValueAttribute only describes a default for designers and serializers. It does
        /// not assign the value, so the real value comes from the setter or the enum's default.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(RuleValidCriteriaSource.Type)]
        public RuleValidCriteriaSource TypeSource
        {
            get => Properties.TypeSource;
            set => Properties.TypeSource = value;
        }

        public string TypeSourceValue
        {
            get => Properties.TypeSourceValue;
            set => Properties.TypeSourceValue = value;
        }

        #endregion
    }

    #region Properties

    public class RuleValidCriteriaProperties : RulePropertyValueProperties
    {
        [System.ComponentModel.DefaultValueAttribute(RuleValidCriteriaSource.Type)]
        public RuleValidCriteriaSource TypeSource { get; set; }

        /// <summary>
        /// This starts as an empty string rather than null. The Type and Property sources reject it
        /// as blank until a value is set.
        /// </summary>
        public string TypeSourceValue { get; set; } = string.Empty;
    }
    #endregion
}
