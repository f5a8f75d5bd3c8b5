/*
 * Moves permission-policy roles between the database and XML or JSON text. Export runs through
 * LoadSerializableRolesFromDatabase, which queries roles of the requested kind and then reads
 * navigation, type, object and member permission rows as flat XPView records. Each record is
 * attached to its role by role Guid, and type permissions for the same role and target type are
 * merged into one entry. Import parses XML into SerializableRole lists, and the private
 * UpdateRoles matches them to stored roles by Code. It rewrites each role's child permission
 * objects by position, creating missing ones and deleting leftovers, then deletes stored roles of
 * the same kind that the input did not contain, raising begin and end events around each update
 * and deletion. When a role-to-user mapping is supplied, users are loaded in batches and linked to
 * the updated roles.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer;

using System.Data;
using VELTETOR.Enterprise.Persistent.Impl;
using System.IO;
using System.Text;
using System.Text.Json;


public class PermissionPolicySerializer
{
    /// <summary>
    /// Raised before a role's child permissions are rewritten during import; the same args instance
    /// is later passed to UpdateRoleEnd for that role.
    /// </summary>
    public event EventHandler<PermissionPolicyRoleArgs> UpdateRoleBegin;
    public event EventHandler<PermissionPolicyRoleArgs> UpdateRoleEnd;
    /// <summary>
    /// Handlers can set Cancel on the args to keep the role; DeleteRoleEnd is raised only when the
    /// role was actually deleted.
    /// </summary>
    public event EventHandler<DeleteRoleArgs> DeleteRoleBegin;
    public event EventHandler<DeleteRoleArgs> DeleteRoleEnd;
    /// <summary>
    /// Shared by SerializeToJson only: indented output, and JsonIgnoreCondition.Never writes every
    /// property even when its value is null.
    /// </summary>
    private static JsonSerializerOptions JsonSerializerOptions { get; } = new JsonSerializerOptions()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.Never
    };

    /// <summary>
    /// Loads roles of the requested kind (all, end-user or system) and returns them as an XML
    /// string in the same format DeserializeFromString reads back.
    /// </summary>
    public string Serialize(IElrivioSession session, SecurityModelSerializer.RoleSerializeType roleSerializeType)
    {
        IEnumerable<SerializableRole> roles = LoadSerializableRolesFromDatabase(session, roleSerializeType);
        return Serialize(roles);
    }

    public void Serialize(IElrivioSession session, string filePath, SecurityModelSerializer.RoleSerializeType roleSerializeType)
    {
        IEnumerable<SerializableRole> roles = LoadSerializableRolesFromDatabase(session, roleSerializeType);
        Serialize(roles, filePath);
    }

    /// <summary>
    /// The serializer is built for List&lt;SerializableRole&gt;, the same type every XML
    /// Deserialize method here expects, so this output round-trips through them.
    /// </summary>
    public string Serialize(IEnumerable<SerializableRole> roles)
    {
        string serializedRoles = string.Empty;

        XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<SerializableRole>));
        using (MemoryStream memoryStream = new MemoryStream())
        {
            // ToList materializes the sequence into the exact declared type; a lazy enumerable
            // such as the dictionary values returned by LoadSerializableRolesFromDatabase would
            // not match it.
            xmlSerializer.Serialize(memoryStream, roles.ToList());
            // The serializer writes bytes, so the buffer is decoded as UTF-8 to produce the
            // returned string.
            serializedRoles = Encoding.UTF8.GetString(memoryStream.ToArray());
            memoryStream.Flush();
        }
        return serializedRoles;
    }

    public string SerializeToJson(IEnumerable<SerializableRole> roles)
    {
        return JsonSerializer.Serialize(roles.ToList(), JsonSerializerOptions);

    }

    /// <summary>
    /// Deserializes with default JsonSerializer options, which match property names
    /// case-sensitively; SerializeToJson sets no naming policy, so its output keeps names that read
    /// back here.
    /// </summary>
    public List<SerializableRole> DeserializeFromJson(string serializedString)
    {
        JsonDocument document = JsonDocument.Parse(serializedString);
        return JsonSerializer.Deserialize<List<SerializableRole>>(document);
    }


    /// <summary>
    /// Writes the same XML as the string overload straight to a file; passing false for append
    /// replaces any existing file content.
    /// </summary>
    public void Serialize(IEnumerable<SerializableRole> roles, string filePath)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<SerializableRole>));
        using (TextWriter stream = new StreamWriter(filePath, false, Encoding.UTF8))
        {
            xmlSerializer.Serialize(stream, roles.ToList());
        }
    }

    /// <summary>
    /// Builds one SerializableRole per stored role of the requested kind, then fills it in four
    /// passes: navigation permissions, type permissions, object permissions and member permissions.
    /// Each pass uses its own XPView and looks up the owning role through the roles dictionary, so
    /// the role query must run first.
    /// </summary>
    public IEnumerable<SerializableRole> LoadSerializableRolesFromDatabase(IElrivioSession session, SecurityModelSerializer.RoleSerializeType serializeType)
    {
        // Only type permissions whose target type is in this set are exported; object and member
        // permissions of other types are dropped with them.
        HashSet<Type> securedTypes = new HashSet<Type>(SecurityStrategy.GetSecuredTypes(null));
        // Keyed by role Guid because every permission record below carries only Role.Guid, not the
        // role object.
        Dictionary<Guid, SerializableRole> roles = new Dictionary<Guid, SerializableRole>();

        // The serializeType checks are part of the query filter: ALL keeps every role, END_USER
        // keeps only roles with IsSystemObject false, SYSTEM_OBJECT only those with it true. The
        // projection reads just the columns that are copied.
        var allParents = new XPQuery<PermissionPolicyRole>(session.Session).Where(x =>
            serializeType == SecurityModelSerializer.RoleSerializeType.ALL
            || serializeType == SecurityModelSerializer.RoleSerializeType.END_USER && !x.IsSystemObject
            || serializeType == SecurityModelSerializer.RoleSerializeType.SYSTEM_OBJECT && x.IsSystemObject).Select(x => new 
        {
            Guid = x.Guid, 
            Name = x.Name,
            Description = x.Description,
            Code = x.Code, 
            IsSystemObject = x.IsSystemObject,
            PermissionPolicy = x.PermissionPolicy,
            IdOriginal =x.IdOriginal,
            PermittedActions = x.PermittedActions,
        });

        foreach (var role in allParents)
        {
            // The Guid is used only as the dictionary key and is not copied into the serialized
            // role.
            SerializableRole serializableObject = new SerializableRole()
            {
                Name = role.Name,
                Description = role.Description,
                Code = role.Code,
                IsSystemObject = role.IsSystemObject,
                PermissionPolicy = role.PermissionPolicy,
                IdOriginal = role.IdOriginal
            };
            // PermittedActions is stored as one string value; when present it is parsed into Guids
            // and copied into the role's list, and a null or blank value leaves the list empty.
            if (!string.IsNullOrWhiteSpace(role.PermittedActions))
            {
                var list = ObjectInStringCollection.ParseObjetIdsFromStorageValue(role.PermittedActions);
                foreach (var guid in list)
                {
                    serializableObject.PermittedActions.Add(guid);
                }
            }

            roles[role.Guid] = serializableObject;
        }

        // XPView returns plain value records rather than loaded objects. The criteria repeat the
        // role-kind filter and exclude soft-deleted roles, so most records belong to roles already
        // in the dictionary.
        using (var navigationPermissions = new XPView(session.Session, typeof(PermissionPolicyNavigationPermissionsObject)))
        {
            navigationPermissions.AddProperty("RoleId", "Role.Guid", false, true, SortDirection.None);
            navigationPermissions.AddProperty("ItemPath", "ItemPath", false, true, SortDirection.None);
            navigationPermissions.AddProperty("NavigateState", "NavigateState", false, true, SortDirection.None);
            navigationPermissions.Criteria = CreateRoleCriteria(serializeType,switchRole:false);
            foreach (ViewRecord record in navigationPermissions)
            {
                Guid roleId = (Guid)record["RoleId"];
                // Records whose role was not loaded above are skipped, so permissions never appear
                // without their role.
                if (roles.TryGetValue(roleId, out SerializableRole serializableRole))
                {
                    var permission = new SerializableNavigationPermission()
                    {
                        ItemPath = (string)record["ItemPath"],
                        NavigateState = (ElrivioPermissionState?)record["NavigateState"]
                    };
                    serializableRole.NavigationPermissions.Add(permission);
                }
            }
        }

        // Maps role Guid to target type to the exported type permission. It lets repeated rows for
        // one role and type be merged, and lets the object and member passes find the parent type
        // permission.
        Dictionary<Guid, Dictionary<Type, SerializablePermissionType>> rolesAndTypes = new Dictionary<Guid, Dictionary<Type, SerializablePermissionType>>();
        using (var typePermissions = new XPView(session.Session, typeof(PermissionPolicyTypePermissionsObject)))
        {
            typePermissions.AddProperty("RoleId", "Role.Guid", false, true, SortDirection.None);
            typePermissions.AddProperty("TargetType", "TargetType", false, true, SortDirection.None);
            typePermissions.AddProperty("CreateState", "CreateState", false, true, SortDirection.None);
            typePermissions.AddProperty("ReadState", "ReadState", false, true, SortDirection.None);
            typePermissions.AddProperty("WriteState", "WriteState", false, true, SortDirection.None);
            typePermissions.AddProperty("DeleteState", "DeleteState", false, true, SortDirection.None);
            typePermissions.AddProperty("NavigateState", "NavigateState", false, true, SortDirection.None);

            typePermissions.Criteria = CreateRoleCriteria(serializeType,switchRole:false);
            foreach (ViewRecord record in typePermissions)
            {
                // TargetType comes back as a BusinessModelType; the result is null when the value
                // is not one or has no system type, and such rows are skipped.
                Type targetType = (record["TargetType"] as BusinessModelType)?.SystemType;
                Guid roleId = (Guid)record["RoleId"];
                if (targetType != null && roles.TryGetValue(roleId, out SerializableRole serializableRole)
                    && securedTypes.Contains(targetType))
                {

                    if (!rolesAndTypes.TryGetValue(roleId, out Dictionary<Type, SerializablePermissionType> typesAndPermissions))
                    {
                        typesAndPermissions = new Dictionary<Type, SerializablePermissionType>();
                        rolesAndTypes[roleId] = typesAndPermissions;
                    }

                    // The first row for a role and type creates the entry and adds it to the role;
                    // later rows for the same pair fall through to the merge below.
                    if (!typesAndPermissions.TryGetValue(targetType, out SerializablePermissionType serializableType))
                    {
                        serializableType = new SerializablePermissionType
                        {
                            TargetType = targetType.FullName,
                            CreateState = (ElrivioPermissionState?)record["CreateState"],
                            ReadState = (ElrivioPermissionState?)record["ReadState"],
                            WriteState = (ElrivioPermissionState?)record["WriteState"],
                            DeleteState = (ElrivioPermissionState?)record["DeleteState"],
                            NavigateState = (ElrivioPermissionState?)record["NavigateState"]
                        };
                        typesAndPermissions[targetType] = serializableType;
                        serializableRole.PermissionTypes.Add(serializableType);
                    }
                    else
                    {
                        // Merge rule for each state: an incoming Allow always replaces the current
                        // value, and a current Deny is replaced by whatever comes in, including
                        // null. Example: current Deny, incoming null gives null; current Allow,
                        // incoming Deny stays Allow; current null, incoming Deny stays null.
                        var createState = (ElrivioPermissionState?)record["CreateState"];
                        if (createState == ElrivioPermissionState.Allow || serializableType.CreateState == ElrivioPermissionState.Deny)
                            serializableType.CreateState = createState;
                        var deleteState = (ElrivioPermissionState?)record["DeleteState"];
                        if (deleteState == ElrivioPermissionState.Allow || serializableType.DeleteState == ElrivioPermissionState.Deny)
                            serializableType.DeleteState = deleteState;
                        var navigateState = (ElrivioPermissionState?)record["NavigateState"];
                        if (navigateState == ElrivioPermissionState.Allow || serializableType.NavigateState == ElrivioPermissionState.Deny)
                            serializableType.NavigateState = navigateState;
                        var readState = (ElrivioPermissionState?)record["ReadState"];
                        if (readState == ElrivioPermissionState.Allow || serializableType.ReadState == ElrivioPermissionState.Deny)
                            serializableType.ReadState = readState;
                        var writeState = (ElrivioPermissionState?)record["WriteState"];
                        if (writeState == ElrivioPermissionState.Allow || serializableType.WriteState == ElrivioPermissionState.Deny)
                            serializableType.WriteState = writeState;
                    }
                }
            }
        }

        // Object permissions reach their role and type through TypePermissionObject, so the prefix
        // turns the role path in the criteria into TypePermissionObject.Role.
        using (var objectPermissions = new XPView(session.Session, typeof(PermissionPolicyObjectPermissionsObject)))
        {
            objectPermissions.AddProperty("RoleId", "TypePermissionObject.Role.Guid", false, true, SortDirection.None);
            objectPermissions.AddProperty("TargetType", "TypePermissionObject.TargetType", false, true, SortDirection.None);
            objectPermissions.AddProperty("Criteria", "Criteria", false, true, SortDirection.None);
            objectPermissions.AddProperty("ReadState", "ReadState", false, true, SortDirection.None);
            objectPermissions.AddProperty("WriteState", "WriteState", false, true, SortDirection.None);
            objectPermissions.AddProperty("DeleteState", "DeleteState", false, true, SortDirection.None);

            objectPermissions.Criteria = CreateRoleCriteria(serializeType,"TypePermissionObject.",false);
            foreach (ViewRecord objectPermission in objectPermissions)
            {
                Guid roleId = (Guid)objectPermission["RoleId"];
                Type targetType = (objectPermission["TargetType"] as BusinessModelType)?.SystemType;
                // An object permission is attached only when its role and target type already
                // produced an exported type permission. Rows under merged type permissions all
                // land on the single merged entry.
                if (targetType != null && rolesAndTypes.TryGetValue(roleId, out Dictionary<Type, SerializablePermissionType> typesAndPermissions)
                    && typesAndPermissions.TryGetValue(targetType, out SerializablePermissionType serializablePermisionType))
                {
                    SerializablePermissionsObject serializablePermissionsObject = new SerializablePermissionsObject()
                    {
                        Criteria = (string)objectPermission["Criteria"],
                        ReadState = (ElrivioPermissionState?)objectPermission["ReadState"],
                        WriteState = (ElrivioPermissionState?)objectPermission["WriteState"],
                        DeleteState = (ElrivioPermissionState?)objectPermission["DeleteState"],
                    };
                    serializablePermisionType.ObjectPermissions.Add(serializablePermissionsObject);
                }
            }
        }

        // Same lookup as the object-permission pass, but the records carry a Members value instead
        // of DeleteState.
        using (var memberPermissions = new XPView(session.Session, typeof(PermissionPolicyMemberPermissionsObject)))
        {
            memberPermissions.AddProperty("RoleId", "TypePermissionObject.Role.Guid", false, true, SortDirection.None);
            memberPermissions.AddProperty("TargetType", "TypePermissionObject.TargetType", false, true, SortDirection.None);
            memberPermissions.AddProperty("Criteria", "Criteria", false, true, SortDirection.None);
            memberPermissions.AddProperty("ReadState", "ReadState", false, true, SortDirection.None);
            memberPermissions.AddProperty("WriteState", "WriteState", false, true, SortDirection.None);
            memberPermissions.AddProperty("Members", "Members", false, true, SortDirection.None);

            memberPermissions.Criteria = CreateRoleCriteria(serializeType, "TypePermissionObject.", false);
            foreach (ViewRecord objectPermission in memberPermissions)
            {
                Guid roleId = (Guid)objectPermission["RoleId"];
                Type targetType = (objectPermission["TargetType"] as BusinessModelType)?.SystemType;
                if (targetType != null && rolesAndTypes.TryGetValue(roleId, out Dictionary<Type, SerializablePermissionType> typesAndPermissions)
                    && typesAndPermissions.TryGetValue(targetType, out SerializablePermissionType serializablePermisionType))
                {
                    SerializableMemberPermissionsObject serializableMemberPermissionsObject = new SerializableMemberPermissionsObject()
                    {
                        Criteria = (string)objectPermission["Criteria"],
                        ReadState = (ElrivioPermissionState?)objectPermission["ReadState"],
                        WriteState = (ElrivioPermissionState?)objectPermission["WriteState"],
                        Members = (string)objectPermission["Members"]
                    };
                    serializablePermisionType.MemberPermissions.Add(serializableMemberPermissionsObject);
                }
            }
        }

        // Returns every loaded role, including roles that received no permissions.
        return roles.Values;
    }

    /// <summary>
    /// Creates criteria that filters objects by an existing, not deleted role of the requested kind.
    /// </summary>
    private static CriteriaOperator CreateRoleCriteria(SecurityModelSerializer.RoleSerializeType serializeType, string prefix = null, bool switchRole = false)
    {
        // With switchRole false the role path is the prefix followed by Role: a null prefix gives
        // Role, and TypePermissionObject. gives TypePermissionObject.Role. With switchRole true
        // the prefix itself is the role path.
        var addRolePattern = switchRole ? prefix : prefix + "Role";
        // The GCRecord test excludes soft-deleted roles, and the IS NOT NULL test excludes
        // permissions with no role.
        CriteriaOperator result = CriteriaOperator.Parse($"{addRolePattern} IS NOT NULL AND {addRolePattern}.GCRecord IS NULL");

        if (serializeType == SecurityModelSerializer.RoleSerializeType.END_USER)
        {
            // The <PermissionPolicyRole> upcast in the criteria lets IsSystemObject be read on the
            // role reference. ALL adds no kind filter.
            result = CriteriaOperator.And(result, CriteriaOperator.Parse($"{addRolePattern}.<PermissionPolicyRole>IsSystemObject = False"));
        }
        else if (serializeType == SecurityModelSerializer.RoleSerializeType.SYSTEM_OBJECT)
        {
            result = CriteriaOperator.And(result, CriteriaOperator.Parse($"{addRolePattern}.<PermissionPolicyRole>IsSystemObject = True"));
        }

        return result;
    }

    /// <summary>
    /// Parses an XML string produced by Serialize. Parse errors propagate unchanged, unlike
    /// DeserializeFromXML, which wraps them.
    /// </summary>
    public List<SerializableRole> DeserializeFromString(string serializedRoles)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<SerializableRole>));
        List<SerializableRole> roles = null;
        using (StringReader stream = new StringReader(serializedRoles))
        {
            roles = (List<SerializableRole>)xmlSerializer.Deserialize(stream);
            stream.Close();
        }

        return roles;
    }

    /// <summary>
    /// Disposing the StreamReader also closes the stream passed in, so the caller cannot reuse it
    /// afterwards.
    /// </summary>
    public List<SerializableRole> DeserializeFromStream(Stream stream)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<SerializableRole>));
        List<SerializableRole> roles = null;
        using (StreamReader serStream = new StreamReader(stream))
        {
            roles = (List<SerializableRole>)xmlSerializer.Deserialize(serStream);
            serStream.Close();
        }

        return roles;
    }


    /// <summary>
    /// Any failure while opening or parsing the file is rethrown as InvalidOperationException, with
    /// the inner exception text and the file path in the message.
    /// </summary>
    public List<SerializableRole> DeserializeFromXML(string filePath)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<SerializableRole>));
        List<SerializableRole> roles = null;
        try
        {
            using (StreamReader stream = new StreamReader(filePath, Encoding.UTF8))
            {
                roles = (List<SerializableRole>)xmlSerializer.Deserialize(stream);
                stream.Close();
            }
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(
                $"Error occured during deserialization: {Environment.NewLine}{ex}{Environment.NewLine}Make sure the file matches the application model. File: {filePath}",
                ex);
        }


        return roles;
    }

    /// <summary>
    /// The flag selects SYSTEM_OBJECT or END_USER, so this path never imports with ALL and never
    /// links users.
    /// </summary>
    public void UpdateRoles(IElrivioSession session, string filePath, bool isSystemRoles)
    {
        // The existence check runs first so a missing file gets its own message instead of the
        // wrapped deserialization error.
        if (!File.Exists(filePath))
        {
            throw new InvalidOperationException("The parameter of the RolesDeserializable method named filePath, which specifies the path to a serialized role file, is entered incorrectly - the file does not exist on the specified path!");
        }
        List<SerializableRole> roles = DeserializeFromXML(filePath);
        UpdateRoles(session, roles, isSystemRoles);
    }


    /// <summary>
    /// Same as the flag-based overload but takes the role kind directly, so ALL is possible; no
    /// user mapping is applied.
    /// </summary>
    public void UpdateRolesFromFile(IElrivioSession session, string filePath, SecurityModelSerializer.RoleSerializeType roleType)
    {
        if (!File.Exists(filePath))
        {
            throw new InvalidOperationException("The parameter of the RolesDeserializable method named filePath, which specifies the path to a serialized role file, is entered incorrectly - the file does not exist on the specified path!");
        }

        List<SerializableRole> roles = DeserializeFromXML(filePath);
        UpdateRoles(session, roles, roleType);

    }

    /// <summary>
    /// A null, empty or whitespace string is rejected before parsing.
    /// </summary>
    public void UpdateRolesFromXmlString(IElrivioSession session, string xmlString, SecurityModelSerializer.RoleSerializeType roleType)
    {
        if (string.IsNullOrWhiteSpace(xmlString))
        {
            throw new InvalidOperationException("xmlString parameter cannot be empty!");
        }

        List<SerializableRole> roles = DeserializeFromString(xmlString);
        UpdateRoles(session, roles, roleType);
    }

    /// <summary>
    /// Only null is rejected here; the stream is closed once it has been read.
    /// </summary>
    public void UpdateRolesFromStream(IElrivioSession session, Stream stream, SecurityModelSerializer.RoleSerializeType roleType)
    {
        if (stream == null)
        {
            throw new InvalidOperationException("stream parameter cannot be empty!");
        }

        List<SerializableRole> roles = DeserializeFromStream(stream);
        UpdateRoles(session, roles, roleType);
    }

    /// <summary>
    /// Public entry for an in-memory list; the flag maps to SYSTEM_OBJECT when true and END_USER
    /// when false, with no user mapping.
    /// </summary>
    public void UpdateRoles(IElrivioSession session, IEnumerable<SerializableRole> serializableRoles, bool isSystemRoles)
    {
        UpdateRoles(session, serializableRoles, isSystemRoles ? SecurityModelSerializer.RoleSerializeType.SYSTEM_OBJECT : SecurityModelSerializer.RoleSerializeType.END_USER, null);
    }

    /// <summary>
    /// Imports every role regardless of kind and then links users, where the keys are role Guids
    /// and the values are user Guids.
    /// </summary>
    internal void UpdateRoles(IElrivioSession session, IEnumerable<SerializableRole> serializableRoles,
        IReadOnlyDictionary<Guid, HashSet<Guid>> roleToUserMapping)
    {
        UpdateRoles(session, serializableRoles, SecurityModelSerializer.RoleSerializeType.ALL, roleToUserMapping);
    }

    /// <summary>
    /// Works in ordered phases: match or create roles by Code, rewrite each role's child
    /// permissions, delete stored roles of the same kind missing from the input, and finally apply
    /// the user mapping. All changes are made on session.Session; nothing here commits them.
    /// </summary>
    private void UpdateRoles(IElrivioSession session, IEnumerable<SerializableRole> serializableRoles, SecurityModelSerializer.RoleSerializeType serializeType, IReadOnlyDictionary<Guid, HashSet<Guid>> roleToUserMapping = null)
    {
        // Type permissions whose target type is not in this set are skipped on import, mirroring
        // the export filter.
        HashSet<Type> securedTypes =
            new HashSet<Type>(SecurityStrategy.GetSecuredTypes(null));
        // Stored roles with a null or empty Code are left out, so they are never updated or
        // deleted here. ToDictionary throws if two stored roles share a Code.
        Dictionary<string, PermissionPolicyRole> persistentRoles = new XPQuery<PermissionPolicyRole>(session.Session).Where(x => !string.IsNullOrEmpty(x.Code)).ToDictionary(x => x.Code);

        // Input roles without a Code are ignored, and the rest must match the requested kind. With
        // ALL, every role that has a Code passes.
        var serializableRoleFiltered = serializableRoles.Where(x => {
            if (x.Code == null)
            { return false; }
            if (serializeType == SecurityModelSerializer.RoleSerializeType.ALL)
            { return true; }
            if (serializeType == SecurityModelSerializer.RoleSerializeType.SYSTEM_OBJECT && x.IsSystemObject)
            { return true; }
            if (serializeType == SecurityModelSerializer.RoleSerializeType.END_USER && !x.IsSystemObject)
            { return true; }
            return false;
        }).ToArray();
        // Here we accumulate persistent roles whose objects are used in the serialized file.
        // We are going to keep such roles since they are used in the serialized file.
        // Other persistent roles do not exist in the file. It means that somebody deleted a role from the source project.
        // We also need to delete such roles here. First, we need to make sure that we do not accidentaly delete persistent roles.
        // That is why we delete roles only if they have corresponding serialized objects. Otherwise, we cannot be sure that the persistent role was deleted intentionally.
        Dictionary<string, PermissionPolicyRole> usedRoles = new Dictionary<string, PermissionPolicyRole>();

        // New roles are created from the class info of the configured role type, so the concrete
        // role subclass is instantiated rather than the base class.
        XPClassInfo permissionPolicyRoleTypeClassInfo = session.GetClassInfo(session.UnitOfWorkFactory.RoleType);

        foreach (SerializableRole serializableRole in serializableRoleFiltered)
        {
            // First pass: scalar fields only. A newly created role is added to persistentRoles, so
            // a later input role with the same Code reuses it and its values win.
            if (!persistentRoles.TryGetValue(serializableRole.Code, out PermissionPolicyRole userRole))
            {
                userRole = permissionPolicyRoleTypeClassInfo.CreateNewObject(session.Session) as PermissionPolicyRole;
                persistentRoles[serializableRole.Code] = userRole;
            }
            userRole.IdOriginal = serializableRole.IdOriginal;
            userRole.Name = serializableRole.Name;
            userRole.Description = serializableRole.Description;
            userRole.PermissionPolicy = serializableRole.PermissionPolicy;
            userRole.Code = serializableRole.Code;
            userRole.IsSystemObject = serializableRole.IsSystemObject;
            userRole.PermittedActions = ObjectInStringCollection.ToStorageValue(serializableRole.PermittedActions);
            // usedRoles ends up holding every role touched by the input; it protects those roles
            // from deletion and is the set searched by the user mapping.
            usedRoles[userRole.Code] = userRole;
        }

        // Loads the navigation, type, object and member permission collections of all touched
        // roles in one batch, so the loops below do not query once per role.
        session.Session.PreFetch(usedRoles.Values, nameof(PermissionPolicyRole.NavigationPermissions), $"{nameof(PermissionPolicyRole.TypePermissions)}.{nameof(PermissionPolicyTypePermissionsObject.ObjectPermissions)}", $"{nameof(PermissionPolicyRole.TypePermissions)}.{nameof(PermissionPolicyTypePermissionsObject.MemberPermissions)}");
        // Second pass. Because roles are looked up by Code, two input roles with the same Code
        // both rewrite the same stored role, and the later one's child permissions win.
        foreach (SerializableRole serializableRole in serializableRoleFiltered)
        {
            PermissionPolicyRole userRole = usedRoles[serializableRole.Code];
            PermissionPolicyRoleArgs beginArgs = new PermissionPolicyRoleArgs(userRole);
            UpdateRoleBegin?.Invoke(this, beginArgs);

            // Children are reused by position: input item i overwrites stored item i, and new
            // objects are created once the stored ones run out. Example: 3 stored and 2 input
            // leaves two rewritten and one deleted; 1 stored and 3 input reuses one and creates
            // two.
            int navigationPermissionsCount = 0;
            // Snapshot taken before the loop so reused and newly added items do not shift the
            // positions being compared.
            PermissionPolicyNavigationPermissionsObject[] navigationPermissions =
                userRole.NavigationPermissions.ToArray();
            foreach (SerializableNavigationPermission permission in serializableRole.NavigationPermissions)
            {
                PermissionPolicyNavigationPermissionsObject persistentNavigationPermission = null;
                if (navigationPermissions.Length > navigationPermissionsCount)
                {
                    persistentNavigationPermission = navigationPermissions[navigationPermissionsCount];
                }
                else
                {
                    persistentNavigationPermission =
                        new PermissionPolicyNavigationPermissionsObject(session.Session);
                }

                persistentNavigationPermission.ItemPath = permission.ItemPath;
                persistentNavigationPermission.Role = userRole;
                persistentNavigationPermission.NavigateState = permission.NavigateState;
                userRole.NavigationPermissions.Add(persistentNavigationPermission);
                navigationPermissionsCount++;
            }
            // Deletes the stored navigation permissions from index navigationPermissionsCount
            // onward, which are the ones no input item reused.
            DeleteUnusedObjects(navigationPermissions, navigationPermissionsCount);

            // Counts only type permissions reused or created in the branch below, which is what
            // the final DeleteUnusedObjects call for this role relies on.
            int peristentTypeIndex = 0;
            PermissionPolicyTypePermissionsObject[] typePermissions = userRole.TypePermissions.ToArray();
            Dictionary<Type, PermissionPolicyTypePermissionsObject> typesAndPersistentTypePermissions = new Dictionary<Type, PermissionPolicyTypePermissionsObject>();
            foreach (SerializablePermissionType serializableTypePermissions in serializableRole
                         .PermissionTypes)
            {
                PermissionPolicyTypePermissionsObject persistentTypePermission = null;
                // The target type is resolved from its full name. Entries whose type cannot be
                // found or is not secured are skipped together with their member and object
                // permissions, and they do not consume a stored type permission.
                Type permissionType = XafTypesInfo.Instance.FindTypeInfo(serializableTypePermissions.TargetType)?.Type;
                if (permissionType != null && securedTypes.Contains(permissionType))
                {
                    int membebrPermissionsIndex = 0;
                    int objectPermissionsIndex = 0;

                    if (typesAndPersistentTypePermissions.TryGetValue(permissionType, out persistentTypePermission))
                    {
                        membebrPermissionsIndex = persistentTypePermission.MemberPermissions.Count;
                        objectPermissionsIndex = persistentTypePermission.ObjectPermissions.Count;
                        if (serializableTypePermissions.CreateState ==
                            ElrivioPermissionState.Allow)
                        {
                            persistentTypePermission.CreateState = ElrivioPermissionState.Allow;
                        }
                        else if (serializableTypePermissions.CreateState is null &&
                                 persistentTypePermission.CreateState ==
                                 ElrivioPermissionState.Deny)
                        {
                            persistentTypePermission.CreateState = null;
                        }
                        if (serializableTypePermissions.DeleteState ==
                            ElrivioPermissionState.Allow)
                        {
                            persistentTypePermission.DeleteState = ElrivioPermissionState.Allow;
                        }
                        else if (serializableTypePermissions.DeleteState is null &&
                                 persistentTypePermission.DeleteState ==
                                 ElrivioPermissionState.Deny)
                        {
                            persistentTypePermission.DeleteState = null;
                        }
                        if (serializableTypePermissions.NavigateState ==
                            ElrivioPermissionState.Allow)
                        {
                            persistentTypePermission.NavigateState = ElrivioPermissionState.Allow;
                        }
                        else if (serializableTypePermissions.NavigateState is null &&
                                 persistentTypePermission.NavigateState ==
                                 ElrivioPermissionState.Deny)
                        {
                            persistentTypePermission.NavigateState = null;
                        }

                        if (serializableTypePermissions.ReadState ==
                            ElrivioPermissionState.Allow)
                        {
                            persistentTypePermission.ReadState = ElrivioPermissionState.Allow;
                        }
                        else if (serializableTypePermissions.ReadState is null &&
                                 persistentTypePermission.ReadState ==
                                 ElrivioPermissionState.Deny)
                        {
                            persistentTypePermission.ReadState = null;
                        }

                        if (serializableTypePermissions.WriteState ==
                            ElrivioPermissionState.Allow)
                        {
                            persistentTypePermission.WriteState = ElrivioPermissionState.Allow;
                        }
                        else if (serializableTypePermissions.WriteState is null &&
                                 persistentTypePermission.WriteState ==
                                 ElrivioPermissionState.Deny)
                        {
                            persistentTypePermission.WriteState = null;
                        }
                    }
                    else
                    {
                        // A stored type permission is reused by position or a new one is created,
                        // and then all five states are copied as-is from the input.
                        if (typePermissions.Length > peristentTypeIndex)
                        {
                            persistentTypePermission = typePermissions[peristentTypeIndex];
                        }
                        else
                        {
                            persistentTypePermission =
                                new PermissionPolicyTypePermissionsObject(
                                    session.Session);
                        }

                        persistentTypePermission.Role = userRole;
                        // Converts the CLR type into the stored type reference that the TargetType
                        // property holds.
                        persistentTypePermission.TargetType = BusinessModelType.Get(permissionType);
                        persistentTypePermission.CreateState =
                            serializableTypePermissions.CreateState;
                        persistentTypePermission.ReadState =
                            serializableTypePermissions.ReadState;
                        persistentTypePermission.WriteState = serializableTypePermissions.WriteState;
                        persistentTypePermission.DeleteState =
                            serializableTypePermissions.DeleteState;
                        persistentTypePermission.NavigateState =
                            serializableTypePermissions.NavigateState;
                        peristentTypeIndex++;
                    }

                    //-- Loading members
                    PermissionPolicyMemberPermissionsObject[] persistentMemberPermissions =
                        persistentTypePermission.MemberPermissions
                            .ToArray();
                    //-- Filtering the serializable member permissions so that only those containing members are loaded
                    foreach (SerializableMemberPermissionsObject pair in serializableTypePermissions
                                 .MemberPermissions.Where(x => !string.IsNullOrWhiteSpace(x.Members)))
                    {
                        // Starts from membebrPermissionsIndex, so positional reuse begins at that
                        // index; only input entries with a non-blank Members value are counted.
                        PermissionPolicyMemberPermissionsObject persistentMemberPermission = null;
                        if (persistentMemberPermissions.Length > membebrPermissionsIndex)
                        {
                            persistentMemberPermission = persistentMemberPermissions[membebrPermissionsIndex];
                        }
                        else
                        {
                            persistentMemberPermission =
                                new PermissionPolicyMemberPermissionsObject(
                                    session.Session);
                        }

                        persistentMemberPermission.Criteria = pair.Criteria;
                        persistentMemberPermission.Members = pair.Members;
                        persistentMemberPermission.ReadState = pair.ReadState;
                        persistentMemberPermission.WriteState = pair.WriteState;
                        // Setting TypePermissionObject is what attaches a newly created member
                        // permission to its type permission.
                        persistentMemberPermission.TypePermissionObject = persistentTypePermission;
                        membebrPermissionsIndex++;
                    }

                    // Deletes the stored member permissions that no input entry reused; when there
                    // was no input, all of them from the starting index are deleted.
                    DeleteUnusedObjects(persistentMemberPermissions, membebrPermissionsIndex);

                    //-- Loading Objects
                    PermissionPolicyObjectPermissionsObject[] persistentObjectPermissions =
                        persistentTypePermission.ObjectPermissions
                            .ToArray();
                    //-- Filtering the serializable object permissions so that only those containing criteria are loaded
                    foreach (SerializablePermissionsObject pair in serializableTypePermissions.ObjectPermissions
                                 .Where(x => !string.IsNullOrWhiteSpace(x.Criteria)))
                    {
                        PermissionPolicyObjectPermissionsObject persistentObjectPermission = null;

                        if (persistentObjectPermissions.Length > objectPermissionsIndex)
                        {
                            persistentObjectPermission = persistentObjectPermissions[objectPermissionsIndex];
                        }
                        else
                        {
                            persistentObjectPermission =
                                new PermissionPolicyObjectPermissionsObject(session.Session);
                        }

                        persistentObjectPermission.Criteria = pair.Criteria;
                        persistentObjectPermission.DeleteState = pair.DeleteState;
                        persistentObjectPermission.ReadState = pair.ReadState;
                        persistentObjectPermission.WriteState = pair.WriteState;
                        // Setting TypePermissionObject links a newly created object permission to
                        // the type permission being rewritten.
                        persistentObjectPermission.TypePermissionObject = persistentTypePermission;
                        objectPermissionsIndex++;
                    }

                    // Removes the stored object permissions of this type permission that were not
                    // reused.
                    DeleteUnusedObjects(persistentObjectPermissions, objectPermissionsIndex);

                }
            }

            // Deletes the role's stored type permissions beyond those reused; skipped input
            // entries do not count toward this index.
            DeleteUnusedObjects(typePermissions, peristentTypeIndex);
            // Raised after all of the role's child collections have been rewritten, using the same
            // args object as UpdateRoleBegin.
            UpdateRoleEnd?.Invoke(this, beginArgs);
        }

        // we need to delete all persistent roles that exist in the database but are not encountered on XML file load. Like described above.

        PermissionPolicyRole[] notUsedSavedRoles = null;
        // Deletion candidates are stored roles of the imported kind whose Code was not touched.
        // Example: an END_USER import with an empty input would target every non-system stored
        // role that has a Code, unless handlers cancel.
        if (serializeType == SecurityModelSerializer.RoleSerializeType.SYSTEM_OBJECT)
        {
            notUsedSavedRoles = persistentRoles.Values.Where(x => x.IsSystemObject && !usedRoles.ContainsKey(x.Code)).ToArray();
        }
        else if (serializeType == SecurityModelSerializer.RoleSerializeType.END_USER)
        {
            notUsedSavedRoles = persistentRoles.Values.Where(x => !x.IsSystemObject && !usedRoles.ContainsKey(x.Code)).ToArray();
        }
        else if (serializeType == SecurityModelSerializer.RoleSerializeType.ALL)
        {
            notUsedSavedRoles = persistentRoles.Values.Where(x => !usedRoles.ContainsKey(x.Code)).ToArray();
        }


        // Here we are going to remove not used persistent roles.
        if (notUsedSavedRoles != null && notUsedSavedRoles.Length > 0)
        {
            // It is a little slow to load objects by separate objects.
            session.Session.PreFetch(notUsedSavedRoles, nameof(PermissionPolicyRole.NavigationPermissions), $"{nameof(PermissionPolicyRole.TypePermissions)}.{nameof(PermissionPolicyTypePermissionsObject.ObjectPermissions)}", $"{nameof(PermissionPolicyRole.TypePermissions)}.{nameof(PermissionPolicyTypePermissionsObject.MemberPermissions)}");
            // Each candidate raises DeleteRoleBegin, and the role is deleted only if no handler
            // set Cancel.
            foreach (PermissionPolicyRole permissionPolicyRole in notUsedSavedRoles)
            {
                DeleteRoleArgs beginDeleteArgs = new DeleteRoleArgs(permissionPolicyRole);
                DeleteRoleBegin?.Invoke(this, beginDeleteArgs);
                if (!beginDeleteArgs.Cancel)
                {
                    permissionPolicyRole.Delete();
                    DeleteRoleEnd?.Invoke(this, beginDeleteArgs);
                }
            }
        }

        // User linking runs only for the internal ALL overload, which is the only caller that
        // passes a mapping.
        if (roleToUserMapping != null)
        {
            // Loads the Users collections of all touched roles in one batch before users are added
            // to them.
            session.Session.PreFetch(usedRoles.Values, nameof(PermissionPolicyRole.Users));
            // Each user id is collected once even if it appears under several roles, so each user
            // is loaded only once.
            Guid[] allUserIds = roleToUserMapping
                .SelectMany(x => x.Value).Distinct().ToArray();
            Dictionary<Guid, PermissionPolicyUser> users = new Dictionary<Guid, PermissionPolicyUser>();
            session.GetClassInfo(typeof(PermissionPolicyUser));
            List<Guid> batchUserIds = new List<Guid>();
            // Users are loaded in batches of at most 1500 ids: a batch is queried when it reaches
            // 1500 or at the last id. Example: 3200 ids give batches of 1500, 1500 and 200; no ids
            // means no query.
            for (int i = 0; i < allUserIds.Length; i++)
            {
                batchUserIds.Add(allUserIds[i]);
                if (batchUserIds.Count - 1500 == 0 || i  == allUserIds.Length - 1)
                {
                    foreach (PermissionPolicyUser permissionPolicyUser in new XPQuery<PermissionPolicyUser>(session.Session).Where(x => batchUserIds.Contains(x.Guid)).ToArray()) 
                    {
                        users[permissionPolicyUser.Guid] = permissionPolicyUser;
                    }
                    batchUserIds.Clear();
                }
            }

            PermissionPolicyRole admin = null;
            foreach (KeyValuePair<Guid, HashSet<Guid>> mapping in roleToUserMapping)
            {
                // Only roles touched by this import can receive users; mapping keys for other role
                // Guids are ignored.
                PermissionPolicyRole role =
                    usedRoles.Values.FirstOrDefault(x => x.Guid == mapping.Key);
                if (role != null)
                {
                    // The role with Code ADMINISTRATOR is remembered for the final step; if
                    // several match, the last one in mapping order is kept.
                    if (role.Code == "ADMINISTRATOR")
                    {
                        admin = role;
                        //we set the permission policy explicitly to make sure that the admin still has access if something wrong was set in the source code.
                        role.PermissionPolicy = ElrivioPermissionPolicy.AllowAllByDefault;
                    }


                    // A null or empty user set adds nothing, and user ids with no loaded user are
                    // skipped.
                    if (mapping.Value?.Count > 0)
                    {
                        foreach (Guid itemUserId in mapping.Value)
                        {
                            if (users.TryGetValue(itemUserId, out PermissionPolicyUser user))
                            {
                                role.Users.Add(user);
                            }
                        }
                    }
                }
            }

            // This runs after every role link above. Each administrator user loses all other
            // roles, including links just added, and keeps only the admin role. Example: a user
            // mapped to ADMINISTRATOR and to another role ends with ADMINISTRATOR only.
            if (admin != null && roleToUserMapping.TryGetValue(admin.Guid, out HashSet<Guid> adminUsers))
            {
                foreach (Guid adminUser in adminUsers)
                {
                    if (users.TryGetValue(adminUser, out PermissionPolicyUser user))
                    {
                        user.Roles.Clear();
                        user.Roles.Add(admin);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deletes every element from lastUsedIndex to the end; an index equal to or past the length
    /// deletes nothing. Array covariance lets each typed permission array be passed as
    /// ElrivioBaseObject[].
    /// </summary>
    private static void DeleteUnusedObjects(ElrivioBaseObject[] peristentTypePermissions, int lastUsedIndex)
    {
        for (int i = lastUsedIndex; i < peristentTypePermissions.Length; i++)
        {
            peristentTypePermissions[i].Delete();
        }
    }
}
