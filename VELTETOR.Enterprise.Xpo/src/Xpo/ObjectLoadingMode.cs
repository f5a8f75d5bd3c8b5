namespace VELTETOR.Enterprise.Xpo
{
    public enum ObjectLoadingMode
    {
        /// <summary>
        /// Používá se ve většině případů. Při načítání objektu z databáze se navíc volají udalosti OnLoading a OnLoaded.
        /// </summary>
        Enabled,
        /// <summary>
        /// Používá se při deserializaci. Při načítání objektu z databáze se nevolají udalosti OnLoading a OnLoaded.
        /// </summary>
        Disabled
    }
}
