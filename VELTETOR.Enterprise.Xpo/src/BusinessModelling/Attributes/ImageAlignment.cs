namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    /// <summary>
    /// Each position has its own single bit, grouped by row in three hex digits: top row 0x00F,
    /// middle row 0x0F0, bottom row 0xF00.
    /// </summary>
    public enum ImageAlignment : int
    {
        //
        // Summary:
        //     The image is aligned in the top left corner of the container.
        TopLeft = 1,
        //
        // Summary:
        //     The image is aligned in the top center position of the container.
        TopCenter = 2,
        //
        // Summary:
        //     The image is aligned in the top right corner of the container.
        TopRight = 4,
        //
        // Summary:
        //     The image is aligned on the middle left position of the container.
        MiddleLeft = 0x10,
        //
        // Summary:
        //     The image is aligned in the middle center position of the container.
        MiddleCenter = 0x20,
        //
        // Summary:
        //     The image is aligned on the middle right position of the container.
        MiddleRight = 0x40,
        //
        // Summary:
        //     The image is aligned in the bottom left corner of the container.
        BottomLeft = 0x100,
        //
        // Summary:
        //     The image is aligned in the bottom center position of the container.
        BottomCenter = 0x200,
        //
        // Summary:
        //     The image is aligned in the bottom right corner of the container.
        BottomRight = 0x400
    }
}
