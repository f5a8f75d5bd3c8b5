namespace VELTETOR.BOMES
{
    /// <summary>
    /// Definition of exceptions in the BO!MES, in particular custom exceptions.
    /// </summary>
    public interface IBomesManagedException
    {
        /// <summary>
        /// Exposes the message so handlers can read it without knowing the concrete exception type.
        /// </summary>
        public string Message { get; }
    }
}
