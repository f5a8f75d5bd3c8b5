using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Tools.DatabaseBuilder;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.UniversalConsole.Commands;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Database;

public class CreateSysAdminCommand : DataLayerCommand
{
    public override string Description => "Create sysadmin user";

    public CreateSysAdminCommand() { }

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        var builder = new DataBuilder(UnitOfWorkFactory, Application);
        // Users come from the factory's user and role types: SysAdmin is created, with a person
        // for 'admin' but none for 'SysAdmin'; the person type is Person.
        builder.CreateSystemUsersAndRoles(new SystemUsersOptions(
            userType: UnitOfWorkFactory.UserType,
            roleType: UnitOfWorkFactory.RoleType,
            createSysAdmin: true,
            createPersonForAdmin: true,
            createPersonForSysAdmin: false,
            personType: typeof(Person)));

        return Task.CompletedTask;
    }
}
