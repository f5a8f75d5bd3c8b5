/*
 * Describes one chooser column: its field name, a caption computed on demand, a member expression
 * and an optional width.
 */
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Tree
{
    public class TreeChooserColumn
    {
        public string Name { get; set; }

        public Func<string> GetCaption { get; set; }

        public string Expression { get; set; }

        public int? Width { get; set; }
    }
}
