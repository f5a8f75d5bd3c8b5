/*
 * Scales a size in proportion to device DPI, with 120 as the unscaled baseline; for example, 100
 * at 240 DPI gives 200.
 */
namespace VELTETOR.Enterprise;

public static class DpiUtils
{
    public static int Scale(int originalSize, int currentDeviceDpi)
    {
        int defaultDpi = 120;

        return (int)(currentDeviceDpi / (double)defaultDpi * originalSize);
    }
}
