/*
 * Hands report data sources object spaces taken from new units of work. GetObjectSpace returns one
 * shared object space for any type, created on first use. CreateObjectSpace makes a fresh one per
 * call.
 */
using DevExpress.Persistent.Base.ReportsV2;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    public class ElrivioReportObjectSpaceProvider : IReportObjectSpaceProvider
    {
        private IUnitOfWorkFactory UnitOfWorkFactory { get; set; }
        private Lazy<IElrivioObjectSpace> ObjectSpace { get; set; }

        public ElrivioReportObjectSpaceProvider(IUnitOfWorkFactory unitOfWorkFactory)
        {
            UnitOfWorkFactory = unitOfWorkFactory;
            ObjectSpace = new Lazy<IElrivioObjectSpace>(() => unitOfWorkFactory.CreateUnitOfWork().ObjectSpace);
        }

        public void DisposeObjectSpaces()
        {
            (ObjectSpace?.Value as IDisposable)?.Dispose();
            // After this, the shared object space is gone, so GetObjectSpace must not be called
            // again on this instance.
            ObjectSpace = null;
        }

        public DevExpress.ExpressApp.IObjectSpace GetObjectSpace(Type type)
        {
            return ObjectSpace.Value;
        }

        public DevExpress.ExpressApp.IObjectSpace CreateObjectSpace(Type objectType)
        {
            return UnitOfWorkFactory.CreateUnitOfWork().ObjectSpace;
        }
    }
}
