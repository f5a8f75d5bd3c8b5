namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Datová vrstva může být v roli primární nebo sekundární.
    /// Primární jsou určeny pro zápis i čtení, sekundární pouze pro čtení. V aplikaci může být pouze jedna primární datová vrstva.
    /// </summary>
    public enum DataLayerRole : byte
    {
        /// <summary>
        /// Hlavní, primární, r/w, datová vrstva.
        /// Může být v rámci jedné aplikace pouze jedno hlavní připojení.
        /// </summary>
        Primary = 0,
        /// <summary>
        /// Sekundární, read-only, datová vrstva.
        /// K tomu to asi ješte není uživatelské rozhraní.
        /// </summary>
        Secondary = 1,
        /// <summary>
        /// The application's own (server) data layer: the primary one, which registers the model types.
        /// </summary>
        Server = Primary,
    }
}
