namespace VELTETOR.Xpo.Db.Core
{
    /// <summary>
    /// The kind of SQL command a generator is writing, passed to
    /// <see cref="IElrivioSqlGeneratorFormatter"/> so a provider can format a clause by where it
    /// stands.
    /// </summary>
    public enum ElrivioCommandType
    {
        /// <summary>
        /// A plain select of rows.
        /// </summary>
        Default = 0,
    }
}
