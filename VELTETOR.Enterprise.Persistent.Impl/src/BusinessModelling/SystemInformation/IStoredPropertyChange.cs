/*
 * Record of one property change: the property name, the date, the object's Guid and Type, and the
 * user who made it. The new value is set through SetChangedValue.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.BusinessModelling.SystemInformation
{
    public interface IStoredPropertyChange
    {
        string PropertyName { get; set; }
        DateTime DateChanged { get; set; }
        Guid ChangedObjectId { get; set; }
        Type ChangedObjectType { get; set; }
        PermissionPolicyUser ChangedBy { get; set; }
        void SetChangedValue(object newValue);
    }
}    
