// Stands in for the control side of DevExpress.ExpressApp.Editors' view items (ViewItem.CreateControl, the property
// editor's read/write cycle between its control and the edited object, StaticText, EditMaskType), written from this
// project's callers (the WinForms property editors and view items). An item makes its control once; a property editor
// reads the member's value into the control, again when the shown object reports that member changed, and writes the
// control's value back to the member when it changes.
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.Editors
{
    /// <summary>The kind of input mask of an editor.</summary>
    public enum EditMaskType
    {
        Default,
        Simple,
        RegEx,
        DateTime
    }

    public abstract partial class ViewItem : IDisposable
    {
        protected ViewItem(Type objectType, string id)
            : this(id)
        {
            ObjectType = objectType;
        }

        /// <summary>The type of the objects the item is shown for.</summary>
        public Type ObjectType { get; }

        /// <summary>Makes the item's control (once) and tells that it was made.</summary>
        public void CreateControl()
        {
            if (Control != null)
            {
                return;
            }

            Control = CreateControlCore();
            OnControlCreated();
        }

        /// <summary>The control of the item; items without one give null.</summary>
        protected virtual object CreateControlCore() => null;

        /// <summary>Raised when the item's control has been created.</summary>
        public event EventHandler<EventArgs> ControlCreated;

        protected virtual void OnControlCreated() => ControlCreated?.Invoke(this, EventArgs.Empty);

        /// <summary>Called when the view shows another object.</summary>
        protected virtual void OnCurrentObjectChanged()
        {
        }

        internal void RaiseCurrentObjectChanged() => OnCurrentObjectChanged();

        /// <summary>Called before the view shows another object.</summary>
        protected virtual void OnCurrentObjectChanging()
        {
        }

        internal void RaiseCurrentObjectChanging() => OnCurrentObjectChanging();

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                Dispose(true);
            }
        }

        /// <summary>Disposes the item's control.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                (Control as IDisposable)?.Dispose();
                Control = null;
            }
        }
    }

    public abstract partial class PropertyEditor
    {
        private bool isReading;
        private bool isWriting;
        private INotifyPropertyChanged watchedObject;

        protected PropertyEditor(Type objectType, IModelMemberViewItem model)
            : base(objectType, model?.Id)
        {
            Model = model;
            MemberInfo = model?.ModelMember?.MemberInfo
                ?? (objectType == null || model?.PropertyName == null ? null : XafTypesInfo.Instance.FindTypeInfo(objectType)?.FindMember(model.PropertyName));
            Caption = model?.Caption;
            AllowEdit.Changed += (sender, e) => OnAllowEditChanged();
        }

        /// <summary>The editor's node of the view's model.</summary>
        public IModelMemberViewItem Model { get; }

        public string Caption { get; set; }

        public string PropertyName => MemberInfo?.Name;

        public string DisplayFormat { get; set; }

        public string EditMask { get; set; }

        public EditMaskType EditMaskType { get; set; }

        /// <summary>The member's value on the view's current object.</summary>
        public object PropertyValue
        {
            get => CurrentObject == null || MemberInfo == null ? null : MemberInfo.GetValue(CurrentObject);
            set
            {
                if (CurrentObject != null && MemberInfo != null)
                {
                    MemberInfo.SetValue(CurrentObject, value);
                }
            }
        }

        /// <summary>Whether the member's value is being shown in the control (ReadValue runs).</summary>
        protected bool IsValueReading => isReading;

        /// <summary>The value the control shows.</summary>
        public object ControlValue => Control == null ? null : GetControlValueCore();

        public event EventHandler ControlValueChanged;

        /// <summary>Shows the member's value in the control.</summary>
        public void ReadValue()
        {
            WatchCurrentObject();
            if (Control == null)
            {
                return;
            }

            isReading = true;
            try
            {
                ReadValueCore();
            }
            finally
            {
                isReading = false;
            }

            OnValueRead();
        }

        /// <summary>Writes the control's value to the member.</summary>
        public void WriteValue()
        {
            if (Control != null && AllowEdit && IsMemberSetterRequired())
            {
                isWriting = true;
                try
                {
                    WriteValueCore();
                }
                finally
                {
                    isWriting = false;
                }

                OnValueStored();
            }
        }

        /// <summary>Called after the member's value was shown in the control.</summary>
        protected virtual void OnValueRead()
        {
        }

        /// <summary>Called after the control's value was written to the member.</summary>
        protected virtual void OnValueStored()
        {
        }

        protected virtual void ReadValueCore()
        {
        }

        /// <summary>Shows the member's value of the view's new object.</summary>
        protected override void OnCurrentObjectChanged()
        {
            base.OnCurrentObjectChanged();
            ReadValue();
        }

        /// <summary>Follows the PropertyChanged of the view's current object, so that a value code sets is shown.</summary>
        private void WatchCurrentObject()
        {
            var current = IsDisposed ? null : CurrentObject as INotifyPropertyChanged;
            if (current == watchedObject)
            {
                return;
            }

            if (watchedObject != null)
            {
                watchedObject.PropertyChanged -= WatchedObject_PropertyChanged;
            }

            watchedObject = current;
            if (watchedObject != null)
            {
                watchedObject.PropertyChanged += WatchedObject_PropertyChanged;
            }
        }

        /// <summary>Shows the member again when the object says it changed, unless the editor is writing it.</summary>
        private void WatchedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!isWriting && !isReading && e.PropertyName == PropertyName)
            {
                ReadValue();
            }
        }

        protected override void Dispose(bool disposing)
        {
            WatchCurrentObject();
            base.Dispose(disposing);
        }

        protected virtual void WriteValueCore() => PropertyValue = GetControlValueCore();

        protected virtual object GetControlValueCore() => null;

        protected virtual bool IsMemberSetterRequired() => MemberInfo != null && !MemberInfo.IsReadOnly;

        protected virtual void OnAllowEditChanged()
        {
        }

        /// <summary>The control's value changed: tells so, and (unless the value is being read) writes it to the member.</summary>
        protected virtual void OnControlValueChanged()
        {
            ControlValueChanged?.Invoke(this, EventArgs.Empty);
            if (!isReading)
            {
                WriteValue();
            }
        }
    }

    /// <summary>A view item showing a text of the model.</summary>
    public abstract class StaticText : ViewItem
    {
        protected StaticText(IModelStaticText model, Type objectType)
            : base(objectType, model?.Id)
        {
            Model = model;
            Text = model?.Text;
        }

        public IModelStaticText Model { get; }

        public string Text { get; set; }
    }
}
