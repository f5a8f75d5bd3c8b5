/*
 * Broad file categories stored in one byte, each with an image name; the values are not
 * consecutive (2 is unused, then 50, 90, 110 and 255 follow), so code must not treat them as a
 * dense range.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum FileType : byte
    {
        [ImageName("Enum_FileType_Image")]
        Image = 0,
        [ImageName("Enum_FileType_Video")]
        Video = 1,
        [ImageName("Enum_FileType_Audio")]
        Audio = 3,
        [ImageName("Enum_FileType_Document")]
        Document = 4,
        [ImageName("Enum_FileType_Text")]
        Text = 5,
        [ImageName("Enum_FileType_Spreadsheet")]
        Spreadsheet = 6,
        [ImageName("Enum_FileType_Presentation")]
        Presentation = 7,
        [ImageName("Enum_FileType_Email")]
        Email = 8,
        [ImageName("Enum_FileType_Archive")]
        Archive = 50,
        [ImageName("Enum_FileType_Executable")]
        Executable = 90,
        [ImageName("Enum_FileType_Font")]
        Font = 110,
        [ImageName("Enum_FileType_Other")]
        Other = 255,
        /// <summary>
        /// Unknown is an alias of Other and shares 255, so converting 255 to a name may yield
        /// either one.
        /// </summary>
        Unknown = Other
    }
}
