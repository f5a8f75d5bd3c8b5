/*
 * Holds an XAF frame plus a string-keyed bag of data for it; only this assembly can construct one.
 */
using DevExpress.ExpressApp;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Code.Tags
{
    public class FrameTag
    {
        public Frame Frame { get; private set; }
        public Dictionary<string, object> CustomData { get; }

        internal FrameTag(Frame frame)
        {
            this.Frame = frame;
            this.CustomData = new Dictionary<string, object>();
        }
    }
}
