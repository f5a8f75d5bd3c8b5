/*
 * Returns the FrameTag kept in a frame's Tag, creating and storing one on first use so later calls
 * get the same instance; throws when the Tag already holds an object of another type.
 */
using System;

using DevExpress.ExpressApp;

using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise
{
    public static class FrameExtensions
    {
        #region GetFrameTag

        public static FrameTag GetFrameTag(this Frame frame)
        {
            ElrivioArgumentException.ThrowIfNull(frame, nameof(frame));

            if (!(frame.Tag is FrameTag frameTag))
            {
                if (frame.Tag != null)
                    throw new InvalidOperationException($"Frame has already tag that is not of the FrameTag class! Tag: {frame.Tag}");
                frame.Tag = frameTag = new FrameTag(frame);
            }
            return frameTag;
        }

        #endregion
    }
}
