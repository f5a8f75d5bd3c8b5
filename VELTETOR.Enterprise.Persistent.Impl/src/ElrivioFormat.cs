namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Display formats and edit masks shared by the model classes.
    /// </summary>
    public static class ElrivioFormat
    {
        public static class CustomDateTime
        {
            /// <summary>
            /// General date and long time, the format the other date members of the model use.
            /// </summary>
            public const string GeneralDateTimeFormat = "G";
        }
    }
}
