/*
 * Gives non-persistent domain objects a Guid key, a type info entry and a ModificationStore that
 * records property changes and reports them to the owning Elrivio session. The session and object
 * space are each filled lazily from the other, so either one may be supplied first. On load and
 * save, the recorded changes are moved between this object and its copy in the parent unit of
 * work, so a nested unit of work starts from the parent's pending changes and hands its own back
 * when it saves.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

using System;
using System.ComponentModel;
using System.Text.Json.Nodes;
using System.Xml.Serialization;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Data;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

using IXafEntityObject = DevExpress.ExpressApp.IXafEntityObject;
using IObjectSpaceLink = DevExpress.ExpressApp.IObjectSpaceLink;

[DomainComponent]
public abstract class BaseNonPersistentClass : ElrivioNotifyPropertyChangedObject, 
    IXafEntityObject, IGuidIdentifiedObject, IObjectChanged, IChangedProperties, IElrivioNonPersistentObject, IObjectSpaceLink
{
    /// <summary>
    /// These two fields are filled lazily from each other by the ObjectSpace and ElrivioSession
    /// getters, so setting either one is enough to bind the object.
    /// </summary>
    private IElrivioObjectSpace objectSpace;
    private IElrivioSession elrivioSession;
    private ILogger logger;
    
    public event ObjectChangeEventHandler Changed;

    [Browsable(false)]
    public IElrivioObjectSpace ObjectSpace
    {
        get
        {
            IElrivioUnitOfWork unitOfWork;
            // The object space can only be taken from a session that is a unit of work; for any
            // other session it stays null.
            if (this.objectSpace == null && this.elrivioSession.IsUnitOfWork(out unitOfWork))
            {
                this.objectSpace = unitOfWork.ObjectSpace;
            }
            return this.objectSpace;
        }
        set
        {
            this.objectSpace = value;
            // Assigning an object space also rebinds the session to that space's unit of work, so
            // the two always point at the same unit.
            if (this.elrivioSession != this.objectSpace.ElrivioUnitOfWork)
            {
                this.elrivioSession = this.objectSpace.ElrivioUnitOfWork;
            }
        }
    }
    
    [Browsable(false)]
    public IElrivioSession ElrivioSession
    {
        get
        {
            if (this.elrivioSession == null && this.objectSpace != null)
            {
                this.elrivioSession = this.objectSpace.ElrivioUnitOfWork;
            }

            return this.elrivioSession;
        }
    }

    [Browsable(false)]
    public Session Session => this.ElrivioSession?.Session;
    
    /// <summary>
    /// The guid of non-persistent objects in memory == guid of stored objects
    /// </summary>
    [MemberDesignTimeVisibility(false)]
    [Browsable(false)]
    [DevExpress.ExpressApp.Data.Key]
    public Guid Guid { get; set; }

    [Browsable(false)]
    protected ILogger Logger
    {
        get
        {
            if (this.logger == null)
            {
                this.logger = ElrivioLogger.Get(this);
            }
            return this.logger;
        }
    }

    /// <summary>
    /// Manage synchronization with database.
    /// </summary>
    [Browsable(false)]
    private ModificationStore Changes { get; set; }
    
    /// <summary>
    /// It will be set in the constructor 
    /// </summary>
    [Browsable(false)]
    public ElrivioTypeInfo TypeInfo { get; private set; }
    
    /// <summary>
    /// Subclasses return false to allow a null session, leaving the object unbound until
    /// ObjectSpace is assigned.
    /// </summary>
    protected virtual bool IsSessionRequiredInConstructor => true;

    /// <summary>
    /// Chains to the private constructor first, so TypeInfo, Changes and Guid already exist before
    /// the session is checked.
    /// </summary>
    public BaseNonPersistentClass(Session session) : this()
    {
        if (this.IsSessionRequiredInConstructor)
        {
            ArgumentNullException.ThrowIfNull(session);
        }
        
        if (session != null)
        {
            // The framework's change merging and event triggering need IElrivioSession, so a plain XPO
            // session is rejected rather than silently ignored.
            if (session is not IElrivioSession elrivioSession)
            {
                throw new InvalidOperationException($"Session must implement IElrivioSession interface! Session: {session}");
            }
            
            this.elrivioSession = elrivioSession;
        }
    }

    public BaseNonPersistentClass(IElrivioSession session) : this()
    {
        if (this.IsSessionRequiredInConstructor)
        {
            ArgumentNullException.ThrowIfNull(session);
        }
        
        this.elrivioSession = session;
    }

    private BaseNonPersistentClass()
    {
        // The lookup uses the runtime type, so each subclass gets its own type info rather than
        // the base class's.
        this.TypeInfo = XpoCache.FindTypeInfo(this.GetType());
        this.Changes = new ModificationStore();
        this.Guid = Guid.NewGuid();
    }

    /// <summary>
    /// Changes are recorded only while a session is bound, so edits made on an unbound object are
    /// not tracked. The store registers the change first and returns the member info that the
    /// session notification needs; the Changed event is raised last.
    /// </summary>
    protected sealed override void OnChangedBegin(string propertyName, object oldValue, object newValue)
    {
        if (this.Session != null)
        {
            IElrivioUnitOfWork unitOfWork = this.ElrivioSession.ToElrivioUnitOfWork();
            ElrivioMemberInfo memberInfo = this.Changes.RegisterChange(this.TypeInfo, unitOfWork,
                propertyName, oldValue, newValue);
            this.ElrivioSession.TriggerElrivioObjectChanged(this, memberInfo, oldValue, newValue);
            this.Changed?.Invoke(this, new ObjectChangeEventArgs(this.Session, this, propertyName, oldValue, newValue));
        }
    }
    
    /// <summary>
    /// It will return all changed properties including also the properties changed on the related objects
    /// </summary>
    public System.Collections.Generic.IEnumerable<IPropertyChange> GetChangedProperties()
    {
        if (this.Changes != null)
        {
            foreach (IPropertyChange change in this.Changes.GetChangedProperties())
            {
                yield return change;
            }
        }
    }
    
    public bool IsPropertyChanged(string propertyName)
    {
        return this.Changes != null && this.Changes.IsPropertyChanged(propertyName);
    }

    public bool IsPropertyChanged(string propertyName, out IPropertyChange change)
    {
        if (this.Changes != null)
        {
            return this.Changes.IsPropertyChanged(propertyName, out change);
        }
        else
        {
            change = null;
            return false;
        }
    }
    
    public bool AnyPropertyChanged(params string[] propertyNames)
    {
        return this.Changes != null && this.Changes.AnyPropertyChanged(propertyNames);
    }
    
    /// <summary>
    /// Only checks that the argument is not null; the session is not stored and the object keeps
    /// whatever binding it already has.
    /// </summary>
    public void Initialize(Session session)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session), "Argument 'session' metody 'BaseNonPersistentClass.Initialize' nesmí být NULL.");
    }

    /// <summary>
    /// You can override OnCreated method instead of this.
    /// </summary>
    void IXafEntityObject.OnCreated()
    {
        this.OnCreated();
    }

    /// <summary>
    /// Replaces the Guid assigned in the constructor with a new one when the framework creates the
    /// object.
    /// </summary>
    protected virtual void OnCreated()
    {
        this.Guid = Guid.NewGuid();
    }

    /// <summary>
    /// You can override OnLoaded method instead of this.
    /// </summary>
    void IXafEntityObject.OnLoaded()
    {
        this.OnLoaded();
    }

    /// <summary>
    /// Without a unit of work, for example on a read-only session, the change marks are left
    /// untouched.
    /// </summary>
    protected virtual void OnLoaded()
    {
        IElrivioUnitOfWork unitOfWork = this.ElrivioSession.ToElrivioUnitOfWork();
        if (unitOfWork != null)
        {
            // deselect changed properties
            this.Changes.ResetChangedProperties();
            
            // In a nested unit of work, the parent copy's pending changes are merged in after the
            // reset, so values the parent has not yet saved still show as changed here.
            if (unitOfWork.IsNestedUnitOfWork(out IElrivioNestedUnitOfWork elrivioNestedUnitOfWork))
            {
                var parent = elrivioNestedUnitOfWork.GetParentObject<BaseNonPersistentClass>(this);
                if (parent != null)
                {
                    this.Changes.MergeChangesFromParentSession(elrivioNestedUnitOfWork.NestedUnitOfWork, parent.Changes);
                }
            }
        }
    }

    /// <summary>
    /// You can override OnSaving method instead of this.
    /// </summary>
    void IXafEntityObject.OnSaving()
    {
        this.OnSaving();
    }

    protected virtual void OnSaving()
    {
        // The merge has to run before the reset below, because clearing the local marks first
        // would leave nothing to hand to the parent copy.
        if (this.ElrivioSession.ToElrivioUnitOfWork().IsNestedUnitOfWork(out IElrivioNestedUnitOfWork elrivioNestedUnitOfWork))
        {
            var parent = elrivioNestedUnitOfWork.GetParentObject<BaseNonPersistentClass>(this);
            if (parent != null)
            {
                parent.Changes.MergeChangesFromNestedSession(elrivioNestedUnitOfWork.NestedUnitOfWork, this.Changes);
            }
        }
        
        
        // Clearing after the merge means that, once saved, this copy reports no changed
        // properties.
        this.Changes.ResetChangedProperties();
    }

    #region IObjectSpaceLink interface

    DevExpress.ExpressApp.IObjectSpace IObjectSpaceLink.ObjectSpace
    {
        get => this.ObjectSpace; 
        // The incoming XAF object space is converted to the Elrivio type, which also rebinds the
        // session through the ObjectSpace setter.
        set => this.ObjectSpace = value.ToElrivioObjectSpace();
    }

    #endregion
    
    #region IChangedProperties interface

    /// <summary>
    /// Exposes the private store to code working through IChangedProperties, such as the
    /// nested-session merges between copies.
    /// </summary>
    ModificationStore IChangedProperties.Changes => this.Changes;
    
    #endregion
}
