namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;

/// <summary>
///     <para>Values that specify which object must be imported (System/User or All objects)</para>
/// </summary>
public enum SystemObjectImportMode
{
    /// <summary>
    ///     <para>Only SystemObject classes are imported</para>
    /// </summary>
    SystemObjects,
    /// <summary>
    ///     <para>Only user objects are imported (non SystemObject classes)</para>
    /// </summary>
    UserObjects,
    /// <summary>
    ///     <para>All objects are imported</para>
    /// </summary>
    AllObjects,

    // Other spellings of the members above; they share their values.
    SYSTEM_OBJECTS = SystemObjects,
    AllOrganisationObjects = SystemObjects,
    USER_OBJECTS = UserObjects,
    ALL = AllObjects,
}
