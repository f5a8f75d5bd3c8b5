namespace VELTETOR.Xpo
{
    using DevExpress.Xpo.Metadata;

    /// <summary>
    /// A type of the business model as a value: persistent properties of this type are stored by
    /// <see cref="Key"/>, so the SQL providers send the key to the database instead of the object.
    /// </summary>
    public interface IModelType
    {
        /// <summary>
        /// The number the type is stored as.
        /// </summary>
        int Key { get; }

        /// <summary>
        /// The XPO class of the type; null when the type has no persistent class.
        /// </summary>
        XPClassInfo ClassInfo { get; }
    }
}
