/*
 * Holds a data layer passed in at construction and has an empty update method. The Obsolete
 * attribute with true makes every use of this type a compile error.
 */
using DevExpress.Xpo;
using System;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    [Obsolete("je to mrtvola?", true)]
    public class IndicatorManager
    {
        public IDataLayer DataLayer { get; }

        public IndicatorManager(IDataLayer dataLayer)
        {
            DataLayer = dataLayer;
        }

        public void UpdateIndicatorValues()
        {
        }
    }
}
