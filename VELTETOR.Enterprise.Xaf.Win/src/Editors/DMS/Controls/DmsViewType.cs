/*
 * Two byte-sized display modes for DMS documents: grid or thumbnails.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Controls
{
    public enum DmsViewType : byte
    {
        Grid,
        Thumbnails,
    }
}
