namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Obdoba <see cref="bool" /> s třemi stavy <see cref="bool" />
    /// Používá se pro definování stavu s "možná" stavem.
    /// </summary>
    public enum BooleanList
    {
        /// <summary>
        /// Default is 0, so an unset field means "use the default", not False.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Same as Default: no value set.
        /// </summary>
        Null = Default,
        True = 1,
        False = 2,
        NoValue = Default,
        Yes = True,
        No = False
    }
}
