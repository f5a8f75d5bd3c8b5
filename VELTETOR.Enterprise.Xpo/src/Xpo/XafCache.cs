/*
 * Subclasses XpoCache with a private parameterless constructor, so instances can be created only
 * from within the class.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.DC.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo
{
    public class XafCache : XpoCache
    {
        private XafCache()
            : base()
        {
        }
    }
}
