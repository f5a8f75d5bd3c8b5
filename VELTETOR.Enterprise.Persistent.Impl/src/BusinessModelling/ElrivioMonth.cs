using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Numbered 1 to 12 like calendar month numbers, so a month number casts directly. There is no
    /// 0 member, so default(ElrivioMonth) names no month.
    /// </summary>
    public enum ElrivioMonth : byte
    {
        [ImageName("Enum_ElrivioMonth_January")]
        January = 1,
        [ImageName("Enum_ElrivioMonth_February")]
        February = 2,
        [ImageName("Enum_ElrivioMonth_March")]
        March = 3,
        [ImageName("Enum_ElrivioMonth_April")]
        April = 4,
        [ImageName("Enum_ElrivioMonth_May")]
        May = 5,
        [ImageName("Enum_ElrivioMonth_June")]
        June = 6,
        [ImageName("Enum_ElrivioMonth_July")]
        July = 7,
        [ImageName("Enum_ElrivioMonth_August")]
        August = 8,
        [ImageName("Enum_ElrivioMonth_September")]
        September = 9,
        [ImageName("Enum_ElrivioMonth_October")]
        October = 10,
        [ImageName("Enum_ElrivioMonth_November")]
        November = 11,
        [ImageName("Enum_ElrivioMonth_December")]
        December = 12,
    }
}
