namespace VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting
{
    /// <summary>
    /// Modus pro práci s neplatnými skripty v Script objektech
    /// </summary>
    public enum InvalidScriptMode
    {
        /// <summary>
        /// Ignoruje neplatné skripty v IScript objketech
        /// </summary>
        Ignore,
        /// <summary>
        /// Při načítání neplatných skriptů <see cref="VELTETOR.Enterprise.BusinessModelling.Scripting.IScript"/> invaliduje Registraci skriptů
        /// a zapíše do logu zprávu o konkrétní chybě skriptu
        /// </summary>
        Log,
        /// <summary>
        /// Při načítání neplatných skriptů <see cref="VELTETOR.Enterprise.BusinessModelling.Scripting.IScript"/> invaliduje Registraci skriptů
        /// a háže vyjímku
        /// </summary>
        ThrowException,
        /// <summary>
        /// Výchozí modus: neplatné skripty se ignorují
        /// </summary>
        None = Ignore,
        /// <summary>
        /// Neplatné skripty se zahodí a chyba se zapíše do logu
        /// </summary>
        DiscardAndLogError = Log,
    }
}
