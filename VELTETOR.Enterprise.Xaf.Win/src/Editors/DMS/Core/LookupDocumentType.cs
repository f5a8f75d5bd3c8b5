/*
 * A document type entry with a Guid hidden from property browsing and a Name that ToString
 * returns, so lookups display the name.
 */
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core
{
    public class LookupDocumentType
    {
        [Browsable(false)]
        public Guid Guid
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
