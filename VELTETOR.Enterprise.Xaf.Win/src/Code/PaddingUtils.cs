/*
 * Chooses padding for a context image by skin. Under the WXI skin it returns fixed values: 4 on
 * the right in compact mode, otherwise 7 on the left. Any other skin gets the original padding
 * back unchanged.
 */
using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public static class PaddingUtils
    {
        public static Padding CalculateContextImagePadding(Padding originalPadding)
        {
            if (UserLookAndFeel.Default.ActiveSkinName == "WXI")
            {//WXI
                if (UserLookAndFeel.Default.CompactUIModeForced)
                {
                    return new Padding(0, 0, 4, 0);
                }
                else
                {
                    return new Padding(7, 0, 0, 0);
                }
            }
            return originalPadding;
        }
    }
}
