/*
 * Byte-sized row kinds: actions, navigation, classes, class members, enums and enum members.
 */
namespace VELTETOR.Enterprise.Xaf.Code.Globalization
{
    public enum TranslatorRowType : byte
    {
        XafAction = 0,
        Navigation = 1,
        Class = 2,
        ClassMember = 3,
        Enum = 4,
        EnumMember = 5
    }
}
