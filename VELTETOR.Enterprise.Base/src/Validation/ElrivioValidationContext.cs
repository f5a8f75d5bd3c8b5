namespace VELTETOR.Enterprise.Validation
{
    /// <summary>
    /// Chooses whether immediate validation checks only changed objects or every object, and (Direct, Buffered)
    /// whether a nested list validates a row as soon as it changes or when the row is left.
    /// </summary>
    public enum ImmediateValidationMode
    {
        OnlyChangedObjects,
        AllObjects,
        Direct,
        Buffered
    }

    /// <summary>
    /// Validation context names; several contexts are joined with SEPARATOR, for example
    /// "Save;Delete".
    /// </summary>
    public static class ValidationContext
    {
        public const string SAVE = "Save";
        public const string DELETE = "Delete";
        public const string SEPARATOR = ";";
    }
}
