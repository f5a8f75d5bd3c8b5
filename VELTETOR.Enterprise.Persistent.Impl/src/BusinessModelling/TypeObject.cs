using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling
{
    [DevExpress.Xpo.OptimisticLocking(false)]
    [DevExpress.Xpo.DeferredDeletion(false)]
    [System.ComponentModel.DefaultProperty("Caption")]
    [DevExpress.ExpressApp.Model.ModelDefault("AllowNew", "False")]
    [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
    public sealed partial class TypeObject : ElrivioBaseObject, IInt32IdentifiedObject
    {
        #region private fields

        /// <summary>
        /// Cached result of resolving FullName and AssemblyName; it is valid only while
        /// IsSystemTypeInfoUpdateRequested is false.
        /// </summary>
        private ElrivioTypeInfo systemTypeInfo;
        private string caption;

        /// <summary>
        /// Both flags start true, so the first read of SystemTypeInfo or Caption computes its
        /// value. RegisterCalculations sets them back to true after a load or after FullName or
        /// AssemblyName changes.
        /// </summary>
        private bool IsSystemTypeInfoUpdateRequested { get; set; } = true;
        private bool IsCaptionRecalculationRequested { get; set; } = true;

        #endregion

        #region public properties

        /// <summary>
        /// Returns <see langword="true"/> if the system type
        /// exists (if fullname and assemblyname are valid).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsValidSystemType
        {
            get
            {
                return SystemTypeInfo != null;
            }
        }

        /// <summary>
        /// Gets <see cref="System.Type"/>
        /// associated with this <see cref="TypeObject"/>
        /// instance .
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Type SystemType => SystemTypeInfo?.Type;

        /// <summary>
        /// Gets system type. If the system type doesn't exist 
        /// (if FullName and/or AssemblyName is wrong), null value
        /// is returned.
        /// </summary>
        /// <remarks>
        /// We can't cache this value because user is able to store TypeObject the session and then modify the FullName, AssemblyName, etc.
        /// We have to cache it occasionally by <see cref="IsSystemTypeInfoUpdateRequested"/> automatic recalculation.
        /// </remarks>
        [System.ComponentModel.Browsable(false)]
        public ElrivioTypeInfo SystemTypeInfo
        {
            get
            {
                if (IsSystemTypeInfoUpdateRequested)
                {
                    // A blank FullName or AssemblyName skips the lookup and gives null.
                    // Type.GetType is called with throwOnError false, so an unknown type also
                    // gives null rather than an exception.
                    var systemTypeInfo = string.IsNullOrWhiteSpace(FullName) || string.IsNullOrWhiteSpace(AssemblyName)
                        ? null
                        : Type.GetType(FullName + ", " + AssemblyName, false);

                    // A type that resolves but has no entry in XpoCache also leaves the cached
                    // value null, and IsValidSystemType then reports false.
                    this.systemTypeInfo = systemTypeInfo == null
                        ? null
                        : XpoCache.FindTypeInfo(systemTypeInfo);

                    // The flag is cleared even when the result is null. A failed lookup is
                    // therefore not retried until FullName or AssemblyName changes or the object
                    // is reloaded.
                    IsSystemTypeInfoUpdateRequested = false;
                }

                return systemTypeInfo;
            }
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        [DevExpress.Xpo.PersistentAlias(FullNamePropertyName)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.PersistentAliasEvaluationVary]
        public string Caption
        {
            get
            {
                // The caption falls back in order: the translated caption of the resolved type,
                // then the raw FullName, then "Undefined". It is cached until the next
                // RegisterCalculations.
                if (IsCaptionRecalculationRequested)
                {
                    // This reads SystemTypeInfo, so the first Caption read may also trigger type
                    // resolution.
                    if (SystemTypeInfo != null)
                        caption = XpoCache.FindTranslation(SystemTypeInfo.Type, null, null);

                    else if (!string.IsNullOrWhiteSpace(FullName))
                        caption = FullName;

                    else
                        caption = "Undefined";

                    IsCaptionRecalculationRequested = false;
                }

                return caption;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The audit name uses FullName when it is set, and otherwise falls back to the base name.
        /// </summary>
        protected override string CalculateAuditableName()
        {
            if (!string.IsNullOrWhiteSpace(FullName))
                return FullName;
            return base.CalculateAuditableName();
        }

        /// <summary>
        /// Clones this <see cref="TypeObject"/> instance to
        /// a new one that is marked as obsolete. This method is used
        /// when clearing or replacing existing object in the system - 
        /// since we, as software producer, can't delete data from
        /// system (they are connected to many things) and we need
        /// backward compatibility (even manually created data or
        /// object based manually created configurations might exists),
        /// we need to produce obsolete version of this object
        /// and map its Types to the new one.
        /// </summary>
        /// <returns></returns>
        public TypeObject CloneToNewObsoleteTypeObject()
        {
            // The clone copies FullName and TypeId and gets a non-null DateMarkedAsObsolete, so
            // IsObsolete is true and GetType(session, fullName) skips it. It is created in the
            // same Session as this instance. Id is not copied.
            return new TypeObject(Session)
            {
                IsPersistent = this.IsPersistent,
                DateMarkedAsObsolete = DateTimeProvider.Now,
                FullName = FullName,
                AssemblyName = AssemblyName,
                TypeId = TypeId,
            };
        }

        /// <summary>
        /// Returns the full assembly name, or "Undefined" if the type is not fully specified.
        /// </summary>
        /// <returns>A string that represents the current <see cref="object"/>.</returns>
        public override string ToString()
        {
            // This uses the same blank check as SystemTypeInfo, so "Undefined" appears exactly
            // when type resolution is not attempted.
            if (string.IsNullOrWhiteSpace(FullName) || string.IsNullOrWhiteSpace(AssemblyName))
                return "Undefined";

            return ToFullAssemblyName();
        }

        /// <summary>
        /// Returns string in full assembly name format: "Namespace.Classname, hostassembly"
        /// </summary>
        /// <returns></returns>
        public string ToFullAssemblyName()
        {
            // No blank check is done here. With empty parts the result is just ", ".
            return FullName + ", " + AssemblyName;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Both cached values depend on FullName and AssemblyName, so they are always invalidated
        /// together.
        /// </summary>
        private void RegisterCalculations()
        {
            this.IsCaptionRecalculationRequested = true;
            this.IsSystemTypeInfoUpdateRequested = true;
        }

        private void OnLoadedCore()
        {
            RegisterCalculations();
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // Only these two properties affect the cached type info and caption. Other property
            // changes leave the caches untouched.
            if (propertyName == FullNamePropertyName || propertyName == AssemblyNamePropertyName)
                RegisterCalculations();
        }

        #endregion

        #region static methods

        /// <summary>
        /// Creates a new <see cref="TypeObject"/> instance.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="elrivioTypeInfo"></param>
        /// <returns></returns>
        public static TypeObject CreateTypeObject(IElrivioSession session, ElrivioTypeInfo elrivioTypeInfo)
        {
            // Only the simple assembly name is stored, for example "MyLib" rather than "MyLib,
            // Version=..., Culture=...". Type.GetType can then find the type in whatever assembly
            // version is loaded.
            return new TypeObject(session.Session)
            {
                IsPersistent = elrivioTypeInfo.IsElrivioBaseObject || elrivioTypeInfo.IsPersistent,
                FullName = elrivioTypeInfo.FullName,
                AssemblyName = elrivioTypeInfo.Type.Assembly.GetName().Name,
                TypeId = elrivioTypeInfo.TypeId,
            };
        }

        /// <summary>
        /// Returns the one and only persisted <see cref="TypeObject"/> according to its Fullname.
        /// If the object could not be found or there're more than one matching objects,
        /// exception is thrown.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="fullName"></param>
        /// <param name="throwExceptionIfNotFound"></param>
        /// <returns></returns>
        public static TypeObject GetType(IElrivioSession session, string fullName, bool throwExceptionIfNotFound = true)
        {
            // The lookup is restricted to non-obsolete entries. Obsolete clones share the
            // FullName, so without this filter one name could match several objects. The fullName
            // argument is also passed as the second parameter of FindObjectInTransaction.
            TypeObject typeObject = session.FindObjectInTransaction<TypeObject>(x => x.IsObsolete == false && x.FullName == fullName, fullName);

            // When throwExceptionIfNotFound is false, a missing entry returns null.
            if (typeObject == null && throwExceptionIfNotFound)
                throw new InvalidOperationException($"{nameof(TypeObject)} with FullName '{fullName}' was not found in the database! Property {nameof(IsObsolete)} must be False!");

            return typeObject;
        }

        /// <summary>
        /// Returns the one and only persisted <see cref="TypeObject"/> according to its <see cref="System.Type.FullName"/>.
        /// If the object could not be found or there're more than one matching objects,
        /// exception is thrown.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="type"></param>
        /// <param name="throwExceptionIfNotFound"></param>
        /// <returns></returns>
        public static TypeObject GetType(IElrivioSession session, Type type, bool throwExceptionIfNotFound = true)
        {
            // The lookup uses Type.FullName only, so the assembly is not part of the match.
            // Type.FullName can be null for some types, such as generic parameters.
            return GetType(session, type.FullName, throwExceptionIfNotFound);
        }

        /// <summary>
        /// Returns all <see cref="TypeObject"/>s, optionally including the obsolete ones
        /// </summary>
        /// <param name="session"></param>
        /// <param name="includeObsoleteTypes"></param>
        public static TypeObject[] GetAllTypes(IElrivioSession session, bool includeObsoleteTypes = false)
        {
            // This loads matching objects into the session. PrefetchAllTypesToTheSession depends
            // on that side effect.
            if (includeObsoleteTypes == false)
                return session.FindObjectsInTransaction<TypeObject>(x => x.IsObsolete == false).ToArray();
            else
                return session.FindObjectsInTransaction<TypeObject>(x => true).ToArray();
        }

        /// <summary>
        /// Prefetches all <see cref="TypeObject"/>s and forces their fields to be loaded into session
        /// </summary>
        /// <param name="session"></param>
        /// <param name="includeObsoleteTypes"></param>
        public static void PrefetchAllTypesToTheSession(IElrivioSession session, bool includeObsoleteTypes = false)
        {
            // The returned array is discarded on purpose. The call is made only to load the
            // objects into the session.
            GetAllTypes(session, includeObsoleteTypes);
        }

        #endregion

        #region constructors
        /// <summary>
        /// These fields start as an empty string rather than null, so the blank checks and the ", "
        /// concatenation never see null on a new instance.
        /// </summary>
        private string assemblyName = string.Empty;
        private string fullName = string.Empty;

        public TypeObject(DevExpress.Xpo.Session session) : base(session)
        {
            InitInstance();
        }

        private void InitInstance()
        {
            RegisterCalculations();
        }
        #endregion

    }
}
