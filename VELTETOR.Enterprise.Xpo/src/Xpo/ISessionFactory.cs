/*
 * Disposable factory creating IElrivioSession instances, also exposing its data layer and types
 * info. It declares a CustomizeSession event, and Disposed plus IsDisposed report disposal.
 */
using System;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;

namespace VELTETOR.Enterprise.Xpo
{
    public interface ISessionFactory : IDisposable
    {
        event EventHandler<CustomizeSessionEventArgs> CustomizeSession;
        event EventHandler Disposed;

        /// <summary>
        /// Indikátor, zda byla zavolána metoda Dispose
        /// </summary>
        bool IsDisposed { get; }

        IElrivioSession CreateSession();
        IDataLayer GetDataLayer();
        ITypesInfo TypesInfo { get; }
    }
}
