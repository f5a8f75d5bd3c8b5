/*
 * Defines a persistent test record whose custom property values live in a JSON string column, tied
 * to a custom property schema. The attribute names the member path to the schema's Guid, and
 * RegisterEntity declares the same members to the platform's model builder under a fixed type id.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;

namespace VELTETOR.Enterprise.Persistent.Tests;

/// <summary>A record of the application carrying custom properties of a schema, stored as JSON.</summary>
[PathToCustomPropertySchemaGuid("Schema.Guid")]
public sealed class TestMachine(Session session) : ElrivioBaseObject(session), ICustomPropertiesWithSchema
{
    private int id;
    [Key(true)]
    public int Id { get => id; set => SetPropertyValue(nameof(Id), ref id, value); }

    private string? name;
    public string? Name { get => name; set => SetPropertyValue(nameof(Name), ref name, value); }

    private CustomPropertySchema? schema;
    public CustomPropertySchema Schema { get => schema!; set => SetPropertyValue(nameof(Schema), ref schema, value); }

    private string? customPropertiesJson;
    public string? CustomPropertiesJson { get => customPropertiesJson; set => SetPropertyValue(nameof(CustomPropertiesJson), ref customPropertiesJson, value); }

    private XpoJsonObject? customProperties;
    /// <summary>
    /// Wraps the JSON once, lazily; the callback writes every change back through
    /// CustomPropertiesJson, so it is tracked and saved with the object.
    /// </summary>
    public XpoJsonObject CustomProperties => customProperties ??= new XpoJsonObject(CustomPropertiesJson, null, json => CustomPropertiesJson = json);

    /// <summary>
    /// The accessors ignore subscribers, so no handler is ever called.
    /// </summary>
    public event EventHandler? SchemaChanged { add { } remove { } }

    public static void RegisterEntity(ModelBuilder builder)
    {
        // The fixed type id and the constructor let the model create instances of this class from
        // a session.
        var entity = builder.Entity<TestMachine>().TypeId(new Guid("8e4d2b63-1c7f-4b50-8b42-6f3a8d0e2f06")).Constructor(x => new TestMachine(x.Session));
        entity.Property<int>(nameof(Id)).MemberType(ElrivioMemberType.Regular).Getter(x => x.Id).Setter((x, v) => x.Id = v).Key(true);
        entity.Property<string?>(nameof(Name)).MemberType(ElrivioMemberType.Regular).Getter(x => x.Name).Setter((x, v) => x.Name = v).Size(100);
        entity.Property<CustomPropertySchema>(nameof(Schema)).MemberType(ElrivioMemberType.Regular).Getter(x => x.Schema).Setter((x, v) => x.Schema = v);
        entity.Property<string?>(nameof(CustomPropertiesJson)).MemberType(ElrivioMemberType.Regular).Getter(x => x.CustomPropertiesJson).Setter((x, v) => x.CustomPropertiesJson = v).Size(-1);
    }
}
