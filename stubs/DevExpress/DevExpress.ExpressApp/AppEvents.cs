// Stands in for the event arguments of DevExpress.ExpressApp.XafApplication's events (logon, object space created,
// custom logon object space, database version mismatch, compatibility check, model difference stores) and the object
// space's ObjectChanged arguments, written from this project's callers.
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Updating;

namespace DevExpress.ExpressApp
{
    public class LogonEventArgs : EventArgs
    {
        public LogonEventArgs(object logonParameters)
        {
            LogonParameters = logonParameters;
        }

        public object LogonParameters { get; }
    }

    public class ObjectSpaceCreatedEventArgs : EventArgs
    {
        public ObjectSpaceCreatedEventArgs(IObjectSpace objectSpace)
        {
            ObjectSpace = objectSpace;
        }

        public IObjectSpace ObjectSpace { get; }
    }

    /// <summary>Lets a handler give the object space of the logon window.</summary>
    public class CreateCustomLogonWindowObjectSpaceEventArgs : EventArgs
    {
        public CreateCustomLogonWindowObjectSpaceEventArgs(Type objectType)
        {
            ObjectType = objectType;
        }

        public Type ObjectType { get; }

        public IObjectSpace ObjectSpace { get; set; }
    }

    /// <summary>The database is older than the modules: a handler may update it (Updater) and mark it handled.</summary>
    public class DatabaseVersionMismatchEventArgs : HandledEventArgs
    {
        public DatabaseVersionMismatchEventArgs(DatabaseUpdater updater, CompatibilityError compatibilityError)
        {
            Updater = updater;
            CompatibilityError = compatibilityError;
        }

        public DatabaseUpdater Updater { get; }

        public CompatibilityError CompatibilityError { get; }
    }

    /// <summary>Lets a handler skip the check of the database's compatibility (Handled).</summary>
    public class CustomCheckCompatibilityEventArgs : HandledEventArgs
    {
        public CustomCheckCompatibilityEventArgs(IObjectSpaceProvider objectSpaceProvider)
        {
            ObjectSpaceProvider = objectSpaceProvider;
        }

        public IObjectSpaceProvider ObjectSpaceProvider { get; }
    }

    /// <summary>Lets a handler give the store of model differences.</summary>
    public class CreateCustomModelDifferenceStoreEventArgs : HandledEventArgs
    {
        public ModelDifferenceDbStore Store { get; set; }
    }

    public class ObjectChangedEventArgs : EventArgs
    {
        public ObjectChangedEventArgs(object obj, string propertyName, object oldValue, object newValue)
        {
            Object = obj;
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object Object { get; }

        public string PropertyName { get; }

        public object OldValue { get; }

        public object NewValue { get; }
    }
}
