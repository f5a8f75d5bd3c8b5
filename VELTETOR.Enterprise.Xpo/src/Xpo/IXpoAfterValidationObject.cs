namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Objects that are checked again after validation, on a repeated commit.
    /// </summary>
    public interface IXpoAfterValidationObject : IXpoPersistentObject
    {
        /// <summary>
        /// Pokud je vrácena hodnota true, objekt je znova fyzicky smazán z databáze pomocí <see cref="IXpoPersistentObject.Delete"/>
        /// </summary>
        bool ShouldBeDeletedOnRepeatedCommit();
    }
}
