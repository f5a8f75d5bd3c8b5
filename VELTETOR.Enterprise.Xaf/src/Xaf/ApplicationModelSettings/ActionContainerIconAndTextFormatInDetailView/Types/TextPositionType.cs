/*
 * Text positions as flag bits: Left, Right and Bottom can be combined, and Top is zero.
 */
using System;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ActionContainerIconAndTextFormatInDetailView.Types
{
    [Flags]
    public enum TextPositionType
    {
        Top = 0,
        Left = 1,
        Right = 2,
        Bottom = 4
    }
}
