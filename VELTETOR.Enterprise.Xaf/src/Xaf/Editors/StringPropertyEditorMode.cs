/*
 * Input modes for string property editors; Default (0) is the default used by IModelStringMember.
 */
namespace VELTETOR.Enterprise.Xaf.Editors
{
    public enum StringPropertyEditorMode
    {
        Default = 0,
        StripDiacritics = 1,
        SafeCode = 2,
        Search = 3,
        LettersOnly = 4,
        LettersAndNumsOnly = 5
    }
}
