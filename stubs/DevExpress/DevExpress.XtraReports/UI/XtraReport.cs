// Stands in for DevExpress.XtraReports.UI (XtraReport, XRControl, ExpressionBinding), written from this project's
// callers. The stand-in renders nothing: a report keeps its data source, parameters, controls, services and the
// layout it was loaded from.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
    /// <summary>An expression that gives a property of a control its value.</summary>
    public class ExpressionBinding
    {
        public ExpressionBinding()
        {
        }

        public ExpressionBinding(string eventName, string propertyName, string expression)
        {
            EventName = eventName;
            PropertyName = propertyName;
            Expression = expression;
        }

        public string EventName { get; set; }

        public string PropertyName { get; set; }

        public string Expression { get; set; }
    }

    public class ExpressionBindingCollection : Collection<ExpressionBinding>
    {
    }

    public class XRControlCollection : Collection<XRControl>
    {
        private readonly XRControl owner;

        public XRControlCollection(XRControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, XRControl item)
        {
            base.InsertItem(index, item);
            if (item != null)
            {
                item.Parent = owner;
            }
        }
    }

    /// <summary>A control of a report; controls hold controls.</summary>
    public class XRControl : Component
    {
        public XRControl()
        {
            Controls = new XRControlCollection(this);
        }

        public XRControl Parent { get; internal set; }

        public XRControlCollection Controls { get; }

        public ExpressionBindingCollection ExpressionBindings { get; } = new ExpressionBindingCollection();

        /// <summary>The controls of type <typeparamref name="T"/> among this control's controls, at any depth.</summary>
        public IEnumerable<T> AllControls<T>() where T : XRControl
        {
            foreach (var control in Controls)
            {
                if (control is T typed)
                {
                    yield return typed;
                }

                foreach (var nested in control.AllControls<T>())
                {
                    yield return nested;
                }
            }
        }
    }

    /// <summary>A report: data source, parameters, controls and the services it asks for (a report provider, for one).</summary>
    public class XtraReport : XRControl, IServiceContainer
    {
        private readonly ServiceContainer services = new ServiceContainer();
        private byte[] layout;

        public object DataSource { get; set; }

        public ParameterCollection Parameters { get; } = new ParameterCollection();

        /// <summary>Keeps the layout the report was loaded from.</summary>
        internal void LoadLayoutData(byte[] layoutData)
        {
            layout = layoutData?.ToArray();
        }

        /// <summary>The layout the report was loaded from (empty for a report built in code).</summary>
        internal byte[] GetLayoutData() => layout?.ToArray() ?? Array.Empty<byte>();

        public void AddService(Type serviceType, object serviceInstance) => services.AddService(serviceType, serviceInstance);

        public void AddService(Type serviceType, object serviceInstance, bool promote) => services.AddService(serviceType, serviceInstance, promote);

        public void AddService(Type serviceType, ServiceCreatorCallback callback) => services.AddService(serviceType, callback);

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote) => services.AddService(serviceType, callback, promote);

        public void RemoveService(Type serviceType) => services.RemoveService(serviceType);

        public void RemoveService(Type serviceType, bool promote) => services.RemoveService(serviceType, promote);

        public new object GetService(Type serviceType) => services.GetService(serviceType) ?? base.GetService(serviceType);

        object IServiceProvider.GetService(Type serviceType) => GetService(serviceType);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                services.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
