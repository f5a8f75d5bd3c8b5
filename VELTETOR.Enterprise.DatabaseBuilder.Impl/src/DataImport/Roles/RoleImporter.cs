/*
 * Each Import call maps the import mode to a serializer role type and creates its own
 * PermissionPolicySerializer. It subscribes four private handlers, feeds the serializer either an
 * assembly resource stream or a file path, and unsubscribes in finally. The handlers re-raise each
 * serializer event with this importer as sender and the same argument object, so subscribers never
 * need to reach the serializer. Because the serializer is created per call, the public events are
 * the only state shared between calls.
 */
using System;
using System.Xml.Serialization;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Roles;

/// <summary>
/// Imports roles from an embedded resource or a file, forwarding the serializer's role events as
/// events of this importer.
/// </summary>
public class RoleImporter
{
    /// <summary>
    /// These fire only while an Import call is running, because the serializer is subscribed only
    /// for that call.
    /// </summary>
    public event EventHandler<VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.PermissionPolicyRoleArgs>? UpdateRoleBegin;
    public event EventHandler<VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.PermissionPolicyRoleArgs>? UpdateRoleEnd;
    public event EventHandler<VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.DeleteRoleArgs>? DeleteRoleBegin;
    public event EventHandler<VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.DeleteRoleArgs>? DeleteRoleEnd;

    //--------------------------------
    // public methods
    //--------------------------------
    public void Import(IElrivioSession session, Parameters.IDataImportSource source, Parameters.SystemObjectImportMode importMode = Parameters.SystemObjectImportMode.AllObjects)
    {
        // The import mode selects which roles are updated; AllObjects and any other value update
        // all roles.
        var serializeType = importMode switch
        {
            Parameters.SystemObjectImportMode.UserObjects => VELTETOR.Enterprise.Persistent.Impl.SecurityModelSerializer.RoleSerializeType.UpdateUserRoles,
            Parameters.SystemObjectImportMode.SystemObjects => VELTETOR.Enterprise.Persistent.Impl.SecurityModelSerializer.RoleSerializeType.UpdateSystemRoles,
            _ => VELTETOR.Enterprise.Persistent.Impl.SecurityModelSerializer.RoleSerializeType.UpdateAllRoles
        };

        // A fresh serializer per call means that no role state from an earlier import carries into
        // this one.
        var manager = new VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.PermissionPolicySerializer();

        // Handlers are removed in finally so a failed import leaves no subscription from this
        // importer on the serializer.
        try
        {
            // The explicit delegate construction behaves the same as the method-group form used
            // for the other three events, and the matching removal in finally works because both
            // delegates compare equal.
            manager.UpdateRoleBegin += new EventHandler<VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.PermissionPolicyRoleArgs>(Manager_UpdateRoleBegin);
            manager.UpdateRoleEnd += Manager_UpdateRoleEnd;
            manager.DeleteRoleBegin += Manager_DeleteRoleBegin;
            manager.DeleteRoleEnd += Manager_DeleteRoleEnd;

            // The assembly case is tested first, so a source that implements both interfaces is
            // read from its assembly resource.
            if (source is Parameters.IDataImportAssemblySource assemblySource)
            {
                // Guards run inside the try block, so a failing guard still removes the handlers.
                assemblySource.GuardAssemblySource();
                // The resource is found by its name ending within the assembly source.
                var filename = assemblySource.FindResourceNameByEndFromAssembly(true);
                // The stream is disposed when this block ends, after the serializer has finished
                // reading it.
                using var stream = assemblySource.GetResourceStream(filename);
                manager.UpdateRolesFromStream( session, stream, serializeType);
            }
            else if (source is Parameters.IDataImportFileSource fileSource)
            {
                fileSource.GuardSource();
                // The serializer gets the path held in DataSource rather than a stream opened
                // here.
                manager.UpdateRolesFromFile( session, fileSource.DataSource, serializeType);
            }
            else
            {
                // Only assembly and file sources are supported; any other source throws.
                throw source.CreateNotSupportedException();
            }
        }
        finally
        {
            manager.UpdateRoleBegin -= new EventHandler<VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.PermissionPolicyRoleArgs>(Manager_UpdateRoleBegin);
            manager.UpdateRoleEnd -= Manager_UpdateRoleEnd;
            manager.DeleteRoleBegin -= Manager_DeleteRoleBegin;
            manager.DeleteRoleEnd -= Manager_DeleteRoleEnd;
        }
    }

    //--------------------------------
    // event pass-throughs
    //--------------------------------
    private void Manager_DeleteRoleEnd(object sender, VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.DeleteRoleArgs e)
        => this.DeleteRoleEnd?.Invoke(this, e);

    /// <summary>
    /// Each pass-through hands on the serializer's argument object unchanged and replaces only the
    /// sender.
    /// </summary>
    private void Manager_DeleteRoleBegin(object sender, VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.DeleteRoleArgs e)
        => this.DeleteRoleBegin?.Invoke(this, e);

    private void Manager_UpdateRoleEnd(object sender, VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.PermissionPolicyRoleArgs e)
        => this.UpdateRoleEnd?.Invoke(this, e);

    private void Manager_UpdateRoleBegin(object sender, VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer.PermissionPolicyRoleArgs e)
        => this.UpdateRoleBegin?.Invoke(this, e);
}
