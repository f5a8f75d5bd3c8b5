/*
 * Declares the persistent classes, data layers, unit-of-work factory and script loader that the
 * XPO tests run on. Each persistent class has XPO attributes and a static RegisterEntity that
 * registers the same properties with the ModelBuilder: a fixed type id, a constructor and
 * getter/setter pairs. TestDataLayerFactory builds a model of TestItem and TestTagged, and
 * CalculationDataLayerFactory builds one of TestOrder alone. Both give a TestUnitOfWorkFactory,
 * whose logins set an in-memory user. TestOrder's Total is calculated: a change to Price or
 * Quantity registers an update request, and the update action multiplies them.
 */
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Scripting.Compiler;
using VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Enterprise.Xpo.Tests;

/// <summary>
/// A business record of the tests: a name that the model requires, a code that must be unique,
/// an amount and a moment.
/// </summary>
public sealed class TestItem : ElrivioBaseObject, IGuidIdentifiedObject
{
    public TestItem(Session session) : base(session) { }

    /// <summary>
    /// Id fills the first four bytes and the rest are zero, so Id 5 gives
    /// 00000005-0000-0000-0000-000000000000; two items with the same Id give the same Guid.
    /// </summary>
    Guid IGuidIdentifiedObject.Guid => new Guid(Id, 0, 0, new byte[8]);

    private int id;
    /// <summary>
    /// Key(true) lets XPO generate the key on save, so tests create items without setting Id.
    /// </summary>
    [Key(true)]
    public int Id { get => id; set => SetPropertyValue(nameof(Id), ref id, value); }

    private string name;
    /// <summary>
    /// ValidationTests look this rule up by its id string and the "Save" context, so renaming
    /// either breaks them.
    /// </summary>
    [Size(50)]
    [RuleRequiredField("VR_TestItem_Name_Required", "Save")]
    public string Name { get => name; set => SetPropertyValue(nameof(Name), ref name, value); }

    private string code;
    /// <summary>
    /// Checked against both the unsaved objects of the unit of work and the stored records, as
    /// UniqueRuleAgainstUnitOfWorkAndStore expects; the lengths 50 and 20 are repeated in
    /// RegisterEntity.
    /// </summary>
    [Size(20)]
    [RuleUniqueValue("VR_TestItem_Code_Unique", "Save")]
    public string Code { get => code; set => SetPropertyValue(nameof(Code), ref code, value); }

    private decimal amount;
    public decimal Amount { get => amount; set => SetPropertyValue(nameof(Amount), ref amount, value); }

    private DateTime moment;
    public DateTime Moment { get => moment; set => SetPropertyValue(nameof(Moment), ref moment, value); }

    private string json;
    /// <summary>
    /// Warning level: a commit with Json empty still succeeds; the rule shows up only when
    /// validation is asked for results down to warnings.
    /// </summary>
    [Size(SizeAttribute.Unlimited)]
    [RuleRequiredField("VR_TestItem_Json_Recommended", "Save", ResultType = ValidationResultType.Warning)]
    public string Json { get => json; set => SetPropertyValue(nameof(Json), ref json, value); }

    private TimeSpan duration;
    public TimeSpan Duration { get => duration; set => SetPropertyValue(nameof(Duration), ref duration, value); }

    public static void RegisterEntity(ModelBuilder builder)
    {
        // Each class registers its own fixed type id, and the three ids differ.
        var entity = builder.Entity<TestItem>().TypeId(new Guid("5b1d6a0e-2f4c-4b8e-9a1f-0c3e7d2a9b11"));
        entity.Constructor(x => new TestItem(x.Session));
        // These registrations repeat the XPO declarations (key, sizes), so a change to an
        // attribute above needs the matching change here.
        entity.Property<int>(nameof(Id)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Id).Setter((x, v) => x.Id = v).Key(true);
        entity.Property<string>(nameof(Name)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Name).Setter((x, v) => x.Name = v).Size(50);
        entity.Property<string>(nameof(Code)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Code).Setter((x, v) => x.Code = v).Size(20);
        entity.Property<decimal>(nameof(Amount)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Amount).Setter((x, v) => x.Amount = v);
        entity.Property<DateTime>(nameof(Moment)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Moment).Setter((x, v) => x.Moment = v);
        entity.Property<string>(nameof(Json)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Json).Setter((x, v) => x.Json = v);
        entity.Property<TimeSpan>(nameof(Duration)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Duration).Setter((x, v) => x.Duration = v);
    }
}

/// <summary>
/// A record that carries tags, stored in its Tags text as a business class stores them.
/// </summary>
public sealed class TestTagged : ElrivioBaseObject, ITaggingSupported
{
    public TestTagged(Session session) : base(session) { }

    private int id;
    [Key(true)]
    public int Id { get => id; set => SetPropertyValue(nameof(Id), ref id, value); }

    private string tags;
    [Size(2000)]
    public string Tags { get => tags; set => SetPropertyValue(nameof(Tags), ref tags, value); }

    private TagCollection tagCollection;
    /// <summary>
    /// Built on first use from the current Tags text and then cached; its callback writes changes
    /// back through the Tags setter, so they go through SetPropertyValue like any other edit.
    /// </summary>
    TagCollection ITaggingSupported.Tags => tagCollection ??= new TagCollection(Tags, value => Tags = value);

    public static void RegisterEntity(ModelBuilder builder)
    {
        var entity = builder.Entity<TestTagged>().TypeId(new Guid("3e8b2c71-9a4d-4f06-b5c2-7d1e0a6f4c93"));
        entity.Constructor(x => new TestTagged(x.Session));
        entity.Property<int>(nameof(Id)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Id).Setter((x, v) => x.Id = v).Key(true);
        entity.Property<string>(nameof(Tags)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Tags).Setter((x, v) => x.Tags = v).Size(2000);
    }
}

/// <summary>
/// An order line whose stored Total is a calculated property: Price times Quantity, recalculated
/// when either changes.
/// </summary>
public sealed class TestOrder : ElrivioBaseObject
{
    public TestOrder(Session session) : base(session) { }

    private int id;
    [Key(true)]
    public int Id { get => id; set => SetPropertyValue(nameof(Id), ref id, value); }

    private decimal price;
    public decimal Price { get => price; set => SetPropertyValue(nameof(Price), ref price, value); }

    private int quantity;
    public int Quantity { get => quantity; set => SetPropertyValue(nameof(Quantity), ref quantity, value); }

    /// <summary>
    /// The backing field is what gets stored, under the column name Total.
    /// </summary>
    [Persistent(nameof(Total))]
    private decimal total;

    /// <summary>
    /// The alias maps the read-only Total to the stored field; the getter reads the value through
    /// the calculated-property helper.
    /// </summary>
    [PersistentAlias(nameof(total))]
    public decimal Total => this.GetCalculatedPropertyValue(nameof(Total), ref total);

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        // The base call runs first, so the usual change handling happens before the recalculation
        // is requested.
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        // Only these two inputs of Total request an update; changing Id or anything else leaves
        // Total alone.
        if (propertyName is nameof(Price) or nameof(Quantity))
        {
            this.RegisterPropertyUpdateRequest(nameof(Total));
        }
    }

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        // The base initialization runs for every property; this override adds an action only for
        // Total.
        base.InitializePersistentPropertyCalculations(property);
        if (property.PropertyName == nameof(Total))
        {
            // Decimal times int gives decimal: Price 2.50 with Quantity 4 gives 10.00.
            property.UpdateAction = () => Price * Quantity;
        }
    }

    public static void RegisterEntity(ModelBuilder builder)
    {
        var entity = builder.Entity<TestOrder>().TypeId(new Guid("0c7a4f52-6d1e-4b0a-8e3f-5a9d2c1b7e44"));
        entity.Constructor(x => new TestOrder(x.Session));
        entity.Property<int>(nameof(Id)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Id).Setter((x, v) => x.Id = v).Key(true);
        entity.Property<decimal>(nameof(Price)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Price).Setter((x, v) => x.Price = v);
        entity.Property<int>(nameof(Quantity)).MemberType(ElrivioMemberType.Normal).Getter(x => x.Quantity).Setter((x, v) => x.Quantity = v);
        // Registered as Calculated, with a getter and no setter, unlike the Normal members above.
        entity.Property<decimal>(nameof(Total)).MemberType(ElrivioMemberType.Calculated).Getter(x => x.Total);
    }
}

/// <summary>
/// The data layer of the tests, as a host program writes it: the model, the unit-of-work factory and
/// the main connection string from the configuration.
/// </summary>
public sealed class TestDataLayerFactory : ElrivioDataLayerFactory
{
    /// <summary>
    /// The role and report types below are plain object; logins produce SecurityUserInMemory users.
    /// </summary>
    public override IUnitOfWorkFactory CreateUnitOfWorkFactoryCore() => new TestUnitOfWorkFactory(this);

    protected override Type GetRoleType() => typeof(object);

    protected override Type GetUserType() => typeof(SecurityUserInMemory);

    protected override Type GetReportType() => typeof(object);

    /// <summary>
    /// Scripts come from the test's loader and are compiled by the project's Roslyn compiler.
    /// </summary>
    protected override ScriptingOptions CreateScriptingOptions() => new ScriptingOptions(new ScriptingCompiler(), new TestScriptLoader(), typeof(TestItem).Assembly);

    /// <summary>
    /// TestOrder is not registered here, so tests of the calculated Total use
    /// CalculationDataLayerFactory instead.
    /// </summary>
    protected override void SetupModelBuilder(ModelBuilder builder)
    {
        TestItem.RegisterEntity(builder);
        TestTagged.RegisterEntity(builder);
    }
}

/// <summary>
/// A second data layer whose model holds the order lines with their calculated Total.
/// </summary>
public sealed class CalculationDataLayerFactory : ElrivioDataLayerFactory
{
    public override IUnitOfWorkFactory CreateUnitOfWorkFactoryCore() => new TestUnitOfWorkFactory(this);

    protected override Type GetRoleType() => typeof(object);

    protected override Type GetUserType() => typeof(SecurityUserInMemory);

    protected override Type GetReportType() => typeof(object);

    protected override void SetupModelBuilder(ModelBuilder builder) => TestOrder.RegisterEntity(builder);
}

/// <summary>
/// The host's script loader (017 reads the scripts from the database): the scripts the test puts
/// into <see cref="Scripts"/>.
/// </summary>
public sealed class TestScriptLoader : IScriptLoader
{
    /// <summary>
    /// Static, so every loader instance and every test share one list; the tests of the assembly
    /// run one at a time.
    /// </summary>
    public static List<ScriptDefinition> Scripts { get; } = new();

    /// <summary>
    /// Returns a copy of the list as it is now and ignores the session, mode and filter arguments.
    /// </summary>
    public IEnumerable<ScriptDefinition> LoadScripts(IElrivioSession session, InvalidScriptMode mode = InvalidScriptMode.Log, ScriptFilter? filter = null) => Scripts.ToArray();

    /// <summary>
    /// No script components: always an empty queryable.
    /// </summary>
    public IQueryable<ScriptComponentDefinition> LoadScriptComponents(IElrivioSession session, ScriptFilter? filter = null) => Array.Empty<ScriptComponentDefinition>().AsQueryable();
}

/// <summary>
/// The host's unit-of-work factory (017 and 006 subclass it the same way); logins give in-memory users.
/// </summary>
public sealed class TestUnitOfWorkFactory : ElrivioUnitOfWorkFactory
{
    public TestUnitOfWorkFactory(IElrivioDataLayerFactory dataLayerFactory) : base(dataLayerFactory) { }

    /// <summary>
    /// Each login creates a new user with a fresh Guid and ignores the action argument; the ids are
    /// fixed (system 1, admin 2, named user 3), and only the system user gets the System account
    /// type.
    /// </summary>
    public override void LoginSystemUser(DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException)
        => CurrentUser = new SecurityUserInMemory { Id = 1, Guid = Guid.NewGuid(), UserName = "system", Name = "System", AccountType = SecurityAccountType.System, IsActive = true };

    public override void LoginSysAdmin(DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException)
        => CurrentUser = new SecurityUserInMemory { Id = 2, Guid = Guid.NewGuid(), UserName = "admin", Name = "Admin", IsActive = true };

    /// <summary>
    /// The password is not checked; any username logs in, and it also becomes the display name.
    /// </summary>
    public override void LoginUser(string username, string password, DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException)
        => CurrentUser = new SecurityUserInMemory { Id = 3, Guid = Guid.NewGuid(), UserName = username, Name = username, IsActive = true };

    /// <summary>
    /// Clears the current user; a later unit of work runs without one until the next login.
    /// </summary>
    public override void LogoutUser() => CurrentUser = null;

    /// <summary>The test host keeps no business model types (017 registers their repository), so none are cleared.</summary>
    protected override void OnAfterSchemaUpdateComplete() { }
}
