namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging;

/// <summary>
///     <para>Values that specify a range of error types that can occur during data import.</para>
/// </summary>
public enum TypesError
{
    /// <summary>
    ///     <para>Unknown error type</para>
    /// </summary>
    Unknown,
    /// <summary>
    ///     <para>Object not found</para>
    /// </summary>
    NotFoundObject,

    /// <summary>
    ///     <para>Data type not found</para>
    /// </summary>
    NotFoundXPClassInfo,

    /// <summary>
    ///     <para>Parent object not found</para>
    /// </summary>
    NotFoundParentObject,
    /// <summary>
    ///     <para>Error occuren while import binary data</para>
    /// </summary>
    NotImportBinaryData,

    /// <summary>
    ///     <para>Convert value error</para>
    /// </summary>
    ConvertValueError,
}
