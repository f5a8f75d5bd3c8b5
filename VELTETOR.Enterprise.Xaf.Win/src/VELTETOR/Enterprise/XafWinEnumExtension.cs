/*
 * Converts ElrivioLayoutLocation and ElrivioOrientation values to the same-named DevExpress tab
 * header location and tab orientation values.
 */
using DevExpress.XtraTab;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise
{
    public static class XafWinEnumExtension
    {
        public static TabHeaderLocation ToTabHeaderLocation(this ElrivioLayoutLocation location)
        {
            switch (location)
            {
                case ElrivioLayoutLocation.Top:
                    return TabHeaderLocation.Top;
                case ElrivioLayoutLocation.Bottom:
                    return TabHeaderLocation.Bottom;
                case ElrivioLayoutLocation.Left:
                    return TabHeaderLocation.Left;
                case ElrivioLayoutLocation.Right:
                    return TabHeaderLocation.Right;
            }
            // Any location outside Top, Bottom, Left and Right, such as an undefined value cast
            // from an integer, falls out of the switch and throws the exception built by
            // ElrivioNotSupportedException.Create.
            throw ElrivioNotSupportedException.Create(location);
        }

        public static TabOrientation ToTabOrientation(this ElrivioOrientation orientation)
        {
            switch (orientation)
            {
                case ElrivioOrientation.Vertical:
                    return TabOrientation.Vertical;
                case ElrivioOrientation.Horizontal:
                    return TabOrientation.Horizontal;
            }
            // Only Vertical and Horizontal map; every other value throws the same way.
            throw ElrivioNotSupportedException.Create(orientation);
        }
    }
}
