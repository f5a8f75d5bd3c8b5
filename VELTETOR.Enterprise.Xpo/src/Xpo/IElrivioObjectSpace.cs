using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Utils.Metadata;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.General;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Represents an object from which contains custom Elrivio extensions.
    /// </summary>
    public interface IElrivioObjectSpace : IObjectSpace, IElrivioDataAccessor, IElrivioSessionProvider, IElrivioDataAccesorInternal, IElrivioUnitOfWorkProvider
    {
        /// <summary>
        /// Event Occures on the parent when it's childrens is disposed - nested object space is disposed.
        /// </summary>
        event EventHandler Disposed;

        /// <summary>
        /// Event occures when the ElrivioUnitOfWork is changing
        /// </summary>
        event EventHandler<ElrivioUnitOfWorkChangingArgs> UnitOfWorkChanging;

        /// <summary>
        /// Raised when non-persistent objects are requested from the object space.
        /// </summary>
        event EventHandler<NonPersistentObjectsGettingArgs> NonPersistentObjectsGetting;

        /// <summary>
        /// Event occures when a persistent object from ElrivioUnitOfWork change his property
        /// </summary>
        event EventHandler<ElrivioObjectChangeArgs> ElrivioObjectChanged;

        /// <summary>
        /// Event raised when an object calls <see cref="ElrivioBaseObject.RequestCalculatedPropertyUpdate"/> method.
        /// </summary>
        event EventHandler<CalculatedPropertyUpdateRequestedArgs> CalculatedPropertyUpdateRequested;

        /// <summary>
        /// Event triggered for each validation run containing <see cref="ElrivioUnitOfWork"/>.
        /// </summary>
        event EventHandler<SessionValidatedArgs> RulesValidated;

        /// <summary>
        /// Event is raised when a nested object space is created.
        /// </summary>
        event EventHandler<NestedObjectSpaceArgs> NestedObjectSpaceCreated;

        /// <summary>
        /// Raised when the session attempts to reload the current object because it has been modified by another user.
        /// </summary>
        event EventHandler Reloading;

        /// <summary>
        /// Returns instance of <see cref="ElrivioUnitOfWork"/> from current instance.
        /// </summary>
        IElrivioUnitOfWork ElrivioUnitOfWork { get; }

        /// <summary>
        /// Same name as IElrivioDataAccessor.IsDisposed; implementers must satisfy both.
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        /// True when this object space is nested inside a parent.
        /// </summary>
        bool IsNested { get; }

        /// <summary>
        /// Returns false when the object space is not nested; check the result before using the out
        /// value.
        /// </summary>
        bool IsNestedObjectSpace(out IElrivioNestedObjectSpace nestedObjectSpace);

        /// <summary>
        /// Creates a child object space linked to this one as its parent.
        /// </summary>
        IElrivioNestedObjectSpace CreateNestedObjectSpace();

        /// <summary>
        /// Shows whether this object space was created by the XAF application.
        /// </summary>
        bool IsCreatedFromTheXafApplication { get; }
    }

    /// <summary>
    /// Factory returning the typed object spaces.
    /// </summary>
    public interface IElrivioObjectSpaceFactory : IObjectSpaceFactory
    {
        IElrivioObjectSpace CreateObjectSpace();
        /// <summary>
        /// The object type can decide which object space is created.
        /// </summary>
        IElrivioObjectSpace CreateObjectSpace(Type objectType);
    }
}
