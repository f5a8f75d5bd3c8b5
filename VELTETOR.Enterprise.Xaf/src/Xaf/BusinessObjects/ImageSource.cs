/*
 * Selects an image source: Project, which is the zero default, or ESENT.
 */
namespace VELTETOR.Enterprise.Xaf.BusinessObjects
{
    public enum ImageSource
    {
        Project = 0,
        ESENT = 1
    }
}
