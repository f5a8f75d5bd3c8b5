/*
 * Stores API tokens as XPO business objects that keep only a SHA-256 hash of an issued JWT, plus
 * its issuer, a display name, the owning user and the last date of use. GenerateApiToken first
 * signs a JWT through GenerateJSONWebToken and then passes that string to CreateApiToken, which
 * hashes it into a new ApiToken in the caller's session. The plain token is returned alongside the
 * object because only its hash is kept. ClearTokensByConfigurationCriteriaAsync reads a deletion
 * criteria string from SystemSetup, collects matching ids in one session and deletes them batch by
 * batch, each batch in its own unit of work. RegisterEntity repeats the attribute-declared
 * property setup for the model builder.
 */
#nullable enable

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using DevExpress.Data.Linq.Helpers;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Collections;
using Microsoft.IdentityModel.Tokens;
using DevExpress.ExpressApp.Model;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Editors;


namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// The model defaults stop the UI from creating or editing tokens, so instances come from the
    /// static factory methods.
    /// </summary>
    [ModelDefault("AllowNew", "False"), ModelDefault("AllowEdit", "False")]
    [DeferredDeletion(false)]
    [SuppressMessage("ReSharper", "PartialMethodWithSinglePart")]
    public sealed class ApiToken : ElrivioBaseObject, IIntIdentifiedObject, INamedObject
    {
        private DateTime dateOfLastUse;
        public const string DateOfLastUsePropertyName = "DateOfLastUse";
        /// <summary>
        /// The string fields start empty rather than null, so the getters return a non-null value
        /// before anything is assigned.
        /// </summary>
        private string hashedValue = string.Empty;
        public const string HashedValuePropertyName = "HashedValue";
        public const int HashedValuePropertySize = 1000;
        private int id;
        public const string IdPropertyName = "Id";
        private string issuer = string.Empty;
        public const string IssuerPropertyName = "Issuer";
        public const int IssuerPropertySize = 255;
        private string name = string.Empty;
        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;
        /// <summary>
        /// Null until an owner is assigned; the RuleRequiredField on ApiTokenOwner rejects a save
        /// while it is still null.
        /// </summary>
        private PermissionPolicyUser apiTokenOwner;
        public const string ApiTokenOwnerPropertyName = "ApiTokenOwner";

        /// <summary>
        /// Updates the DateOfLastUse to the current UTC date
        /// </summary>
        /// <returns>true if the DateOfLastUse is updated (DateOfLastUse is different from current UTC date) and false if the DateOfLastUse does not need to be updated</returns>
        public bool UpdateDateOfLastUse()
        {
            bool returnValue = false;
            // Only the date part is compared. If the stored value is from yesterday, the first
            // call today writes today's date and returns true, and later calls on the same UTC day
            // return false, so a token's record is written at most once per day by this method.
            if (DateOfLastUse != DateTime.UtcNow.Date)
            {
                DateOfLastUse = DateTime.UtcNow.Date;
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// The owner is loaded by id and must exist, otherwise an argument exception is thrown. The
        /// object is only created in session.Session and nothing is committed here, so the caller
        /// has to commit.
        /// </summary>
        public static ApiToken CreateApiToken(IElrivioSession session, IAuthenticationConfiguration configuration, int? userId, string tokenIdentifier, string tokenValue)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(tokenValue, nameof(tokenValue));
            ElrivioArgumentException.ThrowIfNull(userId, nameof(userId));
            ElrivioArgumentException.ThrowIfNull(configuration, nameof(configuration));
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));

            PermissionPolicyUser? user = session.GetObjectByIdentifier<PermissionPolicyUser>(userId);
            ElrivioArgumentException.ThrowIfNull(user, nameof(user));

            // A null or empty tokenIdentifier falls back to the name "ApiToken". HashedValue is
            // the Base64 form of the SHA-256 digest of the token: 32 bytes become 44 characters,
            // well within the 1000-character column.
            return new ApiToken(session.Session)
            {
                Issuer = configuration.JwtIssuer,
                Name = !string.IsNullOrEmpty(tokenIdentifier) ? tokenIdentifier : "ApiToken",
                HashedValue = FileUtils.GetBase64EncodedHash(stringValue: tokenValue, hashAlgorithmType: HashAlgorithmType.SHA256),
                ApiTokenOwner = user
            };
        }


        /// <summary>
        /// The JWT string in the returned tuple is the only place the raw token is available,
        /// because the stored object holds just its hash.
        /// </summary>
        public static (ApiToken, string) GenerateApiToken(IElrivioSession session, IAuthenticationConfiguration configuration, int? userId, string tokenIdentifier)
        {
            string jwtWebToken = GenerateJSONWebToken(session, configuration, userId);
            ApiToken apiToken = CreateApiToken(session, configuration,userId, tokenIdentifier, jwtWebToken);
            return (apiToken, jwtWebToken);
        }

        public static string GenerateJSONWebToken(IElrivioSession session, IAuthenticationConfiguration configuration, int? userId)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(configuration.JwtKey, nameof(configuration.JwtKey));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(configuration.JwtIssuer, nameof(configuration.JwtIssuer));
            ElrivioArgumentException.ThrowIfNull(userId, nameof(userId));
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));
            ElrivioArgumentException.ThrowIfNull(configuration, nameof(configuration));

            PermissionPolicyUser? user = session.GetObjectByIdentifier<PermissionPolicyUser>(userId);
            ElrivioArgumentException.ThrowIfNull(user, nameof(user));

            // The key is the UTF-8 bytes of configuration.JwtKey, and the token is signed with
            // HMAC-SHA256 using that same symmetric key.
            SigningCredentials credentials =
                new(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration.JwtKey)),
                    SecurityAlgorithms.HmacSha256);

            // Jti gets a fresh GUID on every call, so two tokens for the same user still differ
            // and therefore hash to different values. Sub carries the user name, and
            // NameIdentifier carries the user's Guid.
            Claim[] claims = new[]
            {
                new Claim(JwtRegisteredClaimNames.Sub, user.UserName),
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
                new Claim(ClaimTypes.NameIdentifier, user.Guid.ToString())
            };

            // Only the issuer, the claims and the credentials are passed; no audience or expiry
            // arguments are supplied.
            JwtSecurityToken jwtWebToken = new(
                issuer: configuration.JwtIssuer,
                claims: claims,
                signingCredentials: credentials);

            // WriteToken serializes the token into the compact header.payload.signature string
            // that is later hashed.
            return new JwtSecurityTokenHandler().WriteToken(jwtWebToken);
        }

        /// <summary>
        /// The expression for the automatic deletion of the ApiTokens is specified
        /// in the system setup. This function executes this deletion process.
        /// </summary>
        public static async Task ClearTokensByConfigurationCriteriaAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken = default)
        {
            // Stays null when no deletion criteria is configured, and in that case the delete
            // phase below is skipped.
            int[]? apiTokenIds = null;
            using (IElrivioSession session = uowFactory.CreateSession())
            {
                // Reads only the criteria column of the SystemSetup row whose Guid equals
                // SystemSetup.Identifier. FirstOrDefault yields null if that row is missing.
                string? deleteCriteriaAsString = session.Query<SystemSetup>()
                    .Where(x => x.Guid == SystemSetup.Identifier)
                    .Select(x => x.Authentication_JwtAutomaticKeyDeletionCriteria)
                    .FirstOrDefault();

                // Both an empty value and the word "false", in any letter case, turn automatic
                // deletion off.
                if (!string.IsNullOrEmpty(deleteCriteriaAsString)
                    && !deleteCriteriaAsString
                        .Equals("false", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The text is parsed as an XPO criteria expression, and a malformed string
                    // throws here, before any deletion happens.
                    CriteriaOperator? deleteCriteria = CriteriaOperator.Parse(deleteCriteriaAsString);
                    // The criteria is converted to a LINQ expression and appended to the query.
                    // Only the ids are projected, so the read session never materializes the token
                    // objects.
                    apiTokenIds = await (new ElrivioXPQuery<ApiToken>(session)
                        .AppendWhere(new CriteriaToExpressionConverter(), deleteCriteria) as IQueryable<ApiToken>)!
                        .Select(x => x.Id).ToArrayAsync(cancellationToken);
                }
            }
            if (apiTokenIds is { Length: > 0 })
            {
                // Batching keeps each Contains list bounded. For example, 4500 ids become batches
                // of 2000, 2000 and 500, which means three separate units of work.
                foreach (Batch<int> batch in apiTokenIds.Batch(2000))
                {
                    // Each batch commits independently. If a later batch throws, the deletions
                    // from earlier batches stay committed.
                    using (IElrivioUnitOfWork uow = uowFactory.CreateUnitOfWork())
                    {
                        ApiToken[] apiTokenToDelete = await uow.Query<ApiToken>()
                                .Where(x => batch.Contains(x.Id)).ToArrayAsync(cancellationToken);
                        // Because the entity is registered with DeferredDeletion(false), these
                        // rows are removed outright instead of being marked as deleted.
                        await uow.DeleteAsync(apiTokenToDelete, cancellationToken);
                        uow.CommitChanges();
                    }
                }
            }
        }


        [ModelDefault("DisplayFormat", "G"), ModelDefault("EditMask", "G")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime DateOfLastUse
        {
            get
            {
                return dateOfLastUse;
            }
            set
            {
                SetPropertyValue(DateOfLastUsePropertyName, ref dateOfLastUse, value);
            }
        }

        [Size(HashedValuePropertySize)]
        public string HashedValue
        {
            get
            {
                return hashedValue;
            }
            set
            {
                // Incoming values pass through StringUtils.TrimToEmptyString before
                // SetPropertyValue stores them. Issuer and Name use the same setter pattern.
                SetPropertyValue(HashedValuePropertyName, ref hashedValue, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Id is the generated key. Its setter assigns the field directly, without
        /// SetPropertyValue, so changing it raises no change notification.
        /// </summary>
        [Key(true), ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        [Size(IssuerPropertySize)]
        public string Issuer
        {
            get
            {
                return issuer;
            }
            set
            {
                SetPropertyValue(IssuerPropertyName, ref issuer, StringUtils.TrimToEmptyString(value));
            }
        }

        [NonCloneable, Size(NamePropertySize)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value));
            }
        }

        [RuleRequiredField("VR_ApiToken_ApiTokenOwner_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [ImmediatePostData]
        [Association("ApiTokens-ApiTokenOwner")]
        public PermissionPolicyUser ApiTokenOwner
        {
            get { return apiTokenOwner; }
            set { SetPropertyValue(ApiTokenOwnerPropertyName, ref apiTokenOwner, value); }
        }

        /// <summary>
        /// Persistent alias over the owner's Id that lets the owner be read or assigned by key
        /// alone.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("ApiTokenOwner.Id")]
        [RefId]
        public int? ApiTokenOwnerRefId
        {
            get => ApiTokenOwner?.Id;
            set
            {
                // While the object is loading, the value comes from the alias, so assigning
                // ApiTokenOwner at that point is skipped.
                if (IsLoading)
                {
                    return;
                }
                if (!value.HasValue)
                {
                    ApiTokenOwner = default;
                    return;
                }
                // A key that matches no user throws instead of leaving the previous owner in
                // place. Assigning null clears the owner instead.
                PermissionPolicyUser? obj = ElrivioSession.GetObjectByKey<PermissionPolicyUser>(value.Value)
                    ?? throw new InvalidOperationException($"The record of type '{nameof(PermissionPolicyUser)}' with the key '{value}' was not found!");
                ApiTokenOwner = obj;
            }
        }

        public ApiToken(Session session) : base(session)
        {
        }

        /// <summary>
        /// XPO runs the construction hook for newly created objects, so a new token starts with
        /// today's UTC date as DateOfLastUse.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            AfterConstructionCore();
        }

        private void AfterConstructionCore()
        {
            this.UpdateDateOfLastUse();
        }

        /// <summary>
        /// The lifecycle overrides from here on only delegate to the base class.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }
        
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }
        
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        #region CheckModel
        protected override void CheckModel()
        {
            base.CheckModel();
        }
        #endregion

        /// <summary>
        /// Registers a separate table with optimistic locking and no auditing or notifications. The
        /// TypeId GUID is fixed, and each property here has to match its attribute declaration
        /// above, including names, sizes and the association name.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            EntityBuilder<ApiToken> entity = modelBuilder.Entity<ApiToken>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("{FBC02B25-5A4A-432F-BA69-E7176397E693}"));

            // The factory gives the model a way to create instances through the session-taking
            // constructor.
            entity.Constructor(x => new ApiToken(x.Session));

            entity.ModelSource(XpoModelSource.Both);

            entity.Property<DateTime>(DateOfLastUsePropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.DateOfLastUse)
                .Setter((obj, value) => obj.DateOfLastUse = value)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<string>(HashedValuePropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.HashedValue)
                .Setter((obj, value) => obj.HashedValue = value)
                .Size(HashedValuePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<string>(IssuerPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Issuer)
                .Setter((obj, value) => obj.Issuer = value)
                .Size(IssuerPropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The association name must be identical to the one on the ApiTokenOwner attribute so
            // that both sides resolve to the same relationship.
            entity.Property<PermissionPolicyUser>(ApiTokenOwnerPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Association("ApiTokens-ApiTokenOwner", AssociationType.Default)
                .Getter(x => x.ApiTokenOwner)
                .Setter((obj, value) => obj.ApiTokenOwner = value)
                .IsAuditable(false)
                .IsNotifiable(false);
        }
    }
}
