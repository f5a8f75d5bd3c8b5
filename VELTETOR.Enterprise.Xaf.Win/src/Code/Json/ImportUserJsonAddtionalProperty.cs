/*
 * Pairs a member description with the value for it, kept as a string.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Json
{
    public class ImportUserJsonAddtionalProperty
    {
        public ElrivioMemberInfo? MemberInfo { get; set; }
        public string? PropertyValue { get; set; }
    }
}
