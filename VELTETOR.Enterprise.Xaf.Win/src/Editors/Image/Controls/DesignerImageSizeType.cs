/*
 * Four image size steps for the designer, from Small to ExtraLarge.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.Image.Controls
{
    public enum DesignerImageSizeType
    {
         Small,
         Medium,
         Large,
         ExtraLarge,
    }
}
