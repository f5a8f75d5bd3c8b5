// Stands in for DevExpress.XtraEditors.Mask (input mask settings of text editors), written from this project's
// callers: the settings are kept; no masked input.
using System.Collections.Generic;

namespace DevExpress.XtraEditors.Mask
{
    public class MaskProperties
    {
        public string EditMask { get; set; }
        public MaskType MaskType { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
    }

    public class MaskSettings
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void Set(string name, object value) => values[name] = value;
        public object Get(string name) => values.TryGetValue(name, out var v) ? v : null;
    }

    public enum MaskType { None, RegEx, Simple }
}
