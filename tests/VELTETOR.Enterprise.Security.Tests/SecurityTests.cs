/*
 * Tests the role-based security strategy and the XML serializer for roles. AddRoleReaderRole
 * commits a uniquely coded role with type and object permissions. One test logs on a new user
 * holding that role and asks the strategy about each operation; the other exports all roles,
 * strips the role and imports the XML to restore it. Every unit of work comes from a new factory,
 * and the logon is undone in a finally block.
 */
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer;
using VELTETOR.Enterprise.Persistent.Impl.SecurityModelSerializer;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.Enterprise.Security.Tests;

public class SecurityTests
{
    /// <summary>
    /// A role denying all by default that reads and opens roles, may write only the roles its object
    /// criteria fit, and has nothing on jobs.
    /// </summary>
    private static string AddRoleReaderRole()
    {
        var code = TestSetup.Unique("R");
        using var uow = TestSetup.NewFactory().CreateUnitOfWork();
        // Deny all by default means a type with no permission, such as TaskJob, gets nothing.
        var role = new TestRole(uow.Session) { Code = code, Name = code, PermissionPolicy = ElrivioPermissionPolicy.DenyAllByDefault };
        var roles = role.CreateTypePermissionObject(typeof(PermissionPolicyRole));
        roles.ReadState = ElrivioPermissionState.Allow;
        roles.NavigateState = ElrivioPermissionState.Allow;
        // Write is denied for roles in general; the object permission below grants it back only
        // where its criteria match.
        roles.WriteState = ElrivioPermissionState.Deny;
        var open = (PermissionPolicyObjectPermissionsObject)roles.CreateObjectPermission();
        open.Criteria = "[Name] = 'open'";
        open.WriteState = ElrivioPermissionState.Allow;
        // Committed so the new user and a new factory can see the role.
        uow.CommitChanges();
        return code;
    }

    /// <summary>Job: the logged-on user's role grants and denies by its type permissions, object criteria and default policy.</summary>
    [Fact]
    public void StrategyDecidesByTheRolesPermissions()
    {
        var name = TestSetup.AddUser("Secret.123", AddRoleReaderRole());
        var factory = TestSetup.NewFactory();
        factory.LoginUser(name, "Secret.123");
        try
        {
            var security = factory.Security;
            using var objectSpace = factory.CreateObjectSpace();
            var session = ((IElrivioObjectSpace)objectSpace).ElrivioSession.Session;
            // Sends a permission request for a type and operation, optionally for one object.
            bool Granted(Type type, string operation, object? target = null) => security.IsGranted(new PermissionRequest(objectSpace, type, operation, target));

            Assert.True(Granted(typeof(PermissionPolicyRole), SecurityOperations.Read));
            Assert.False(Granted(typeof(PermissionPolicyRole), SecurityOperations.Delete));
            Assert.False(Granted(typeof(TaskJob), SecurityOperations.Read));
            // A role named open fits the object criteria and may be written; closed falls under
            // the type-level deny.
            Assert.True(Granted(typeof(PermissionPolicyRole), SecurityOperations.Write, new TestRole(session) { Name = "open" }));
            Assert.False(Granted(typeof(PermissionPolicyRole), SecurityOperations.Write, new TestRole(session) { Name = "closed" }));

            // Navigation follows NavigateState: allowed for roles, nothing for jobs.
            Assert.True(security.IsGranted(new NavigationPermissionRequest(null!, typeof(PermissionPolicyRole))));
            Assert.False(security.IsGranted(new NavigationPermissionRequest(null!, typeof(TaskJob))));
            Assert.True(Granted(typeof(PermissionPolicyRole), SecurityOperations.Navigate));

            // Hiding the type overrides the role's Read allow.
            security.HideTypeInApplication<PermissionPolicyRole>();
            Assert.False(Granted(typeof(PermissionPolicyRole), SecurityOperations.Read));
            // Excluding a type from security grants even Delete, which the role never allowed.
            security.ExcludeTypeFromSecuritySystem<TaskJob>();
            Assert.True(Granted(typeof(TaskJob), SecurityOperations.Delete));
        }
        finally
        {
            factory.LogoutUser();
        }
    }

    /// <summary>Roles exported to XML and imported back restore the permissions changed in between.</summary>
    [Fact]
    public void SerializerExportsRolesAndImportsThemBack()
    {
        var code = AddRoleReaderRole();
        var serializer = new PermissionPolicySerializer();
        string xml;
        using (var uow = TestSetup.NewFactory().CreateUnitOfWork())
        {
            // Exported before the role is changed, so the XML holds the original policy and
            // permissions.
            xml = serializer.Serialize(uow, RoleSerializeType.ALL);
            var role = uow.Query<PermissionPolicyRole>().Single(r => r.Code == code);
            role.PermissionPolicy = ElrivioPermissionPolicy.AllowAllByDefault;
            // Removes every type permission so the import must recreate them.
            uow.Delete(role.TypePermissions.ToList());
            uow.CommitChanges();
        }
        Assert.Contains(code, xml);
        Assert.Contains(typeof(PermissionPolicyRole).FullName!, xml);

        using (var uow = TestSetup.NewFactory().CreateUnitOfWork())
        {
            // Importing the same XML sets the policy back and rebuilds the type and object
            // permissions.
            serializer.UpdateRolesFromXmlString(uow, xml, RoleSerializeType.ALL);
            uow.CommitChanges();
        }

        using var reading = TestSetup.NewFactory().CreateUnitOfWork();
        var restored = reading.Query<PermissionPolicyRole>().Single(r => r.Code == code);
        Assert.Equal(ElrivioPermissionPolicy.DenyAllByDefault, restored.PermissionPolicy);
        // Exactly one type permission comes back, not a duplicate beside an old one.
        var roles = Assert.Single(restored.TypePermissions);
        Assert.Equal(typeof(PermissionPolicyRole), roles.TargetType.SystemType);
        Assert.Equal(ElrivioPermissionState.Allow, roles.ReadState);
        Assert.Equal(ElrivioPermissionState.Deny, roles.WriteState);
        Assert.Equal("[Name] = 'open'", Assert.Single(roles.ObjectPermissions).Criteria);
    }
}
