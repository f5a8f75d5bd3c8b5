namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Obdoba <see cref="bool" /> s třemi stavy <see cref="bool" />
    /// Používá se pro definování stavu s "možná" stavem.
    /// </summary>
    public enum ElrivioBoolean
    {
        /// <summary>
        /// Undefined is 0, so an unset field reads as "unknown", not False.
        /// </summary>
        Undefined = 0,
        True = 1,
        False = 2
    }
}
