namespace VELTETOR.Enterprise.Scripting
{
    /// <summary>
    /// Target platform for compiled scripts; Itanium and AnyCpu32BitPreferred are distinct values,
    /// not aliases.
    /// </summary>
    public enum ElrivioPlatform
    {
        AnyCpu = 0,
        X86 = 1,
        x64 = 2,
        Itanium = 3,
        AnyCpu32BitPreferred = 4,
        Arm = 5,
        Arm64 = 6,
        /// <summary>
        /// Scripts the running application loads into its own process: built for any CPU, so they load
        /// whatever the process runs on.
        /// </summary>
        API = AnyCpu
    }
}
