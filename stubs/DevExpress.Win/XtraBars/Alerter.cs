// Stands in for DevExpress.XtraBars.Alerter (pop-up alert windows), written from this project's callers: an alert
// control keeps what it was asked to show and raises its events; no alert window is drawn.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Alerter
{
    /// <summary>Shows alerts as small windows at the owner's corner that close after a delay.</summary>
    public class AlertControl : Component
    {
        public AlertControl() { }
        public AlertControl(IContainer container) { container?.Add(this); }
        public bool AllowHotTrack { get; set; }
        public bool AllowHtmlText { get; set; }
        public int AutoFormDelay { get; set; } = 7000;
        public DevExpress.Utils.AppearanceObject AppearanceCaption { get; } = new DevExpress.Utils.AppearanceObject();
        public DevExpress.Utils.AppearanceObject AppearanceText { get; } = new DevExpress.Utils.AppearanceObject();
        public Collection<AlertButton> Buttons { get; } = new Collection<AlertButton>();

        public void Show(Form owner, AlertInfo info)
        {
            // Only the text is shown in a plain form: the image, the HTML formatting asked for by
            // AllowHtmlText and the caption and text appearances play no part, while DevExpress
            // draws them all on the alert.
            var form = new AlertForm(this, info) { Owner = owner, ShowInTaskbar = false, FormBorderStyle = FormBorderStyle.FixedToolWindow, Text = info.Caption, StartPosition = FormStartPosition.Manual, Size = new System.Drawing.Size(320, 120) };
            var label = new Label { Dock = DockStyle.Fill, Text = info.Text };
            if (!string.IsNullOrEmpty(info.HotTrackedText))
            {
                label.MouseEnter += (s, e) => label.Text = info.HotTrackedText;
                label.MouseLeave += (s, e) => label.Text = info.Text;
            }
            label.Click += (s, e) => { AlertClick?.Invoke(this, new AlertClickEventArgs(info)); if (info.AutoCloseFormOnClick) form.Close(); };
            form.Controls.Add(label);
            // The buttons are only listed on the form, and nothing here draws them or raises
            // ButtonClick for a click on them; DevExpress draws them on the alert and raises
            // ButtonClick when one is clicked.
            foreach (var button in Buttons) { button.Owner = form; form.Buttons.Add(button); }
            // The alert is placed 10 pixels in from the owner's bottom-right corner, and without
            // an owner it is not placed at all; DevExpress places alerts in a corner of the
            // screen's working area and stacks them when several are shown.
            if (owner != null) form.Location = new System.Drawing.Point(owner.Right - form.Width - 10, owner.Bottom - form.Height - 10);
            BeforeFormShow?.Invoke(this, new AlertFormEventArgs(form));
            form.Click += (s, e) => { AlertClick?.Invoke(this, new AlertClickEventArgs(info)); if (info.AutoCloseFormOnClick) form.Close(); };
            form.FormClosing += (s, e) => FormClosing?.Invoke(this, new AlertFormClosingEventArgs(form));
            var timer = new System.Windows.Forms.Timer { Interval = Math.Max(1, AutoFormDelay) };
            timer.Tick += (s, e) => { timer.Dispose(); if (!form.IsDisposed) form.Close(); };
            form.Show();
            timer.Start();
        }

        internal void RaiseButtonClick(AlertButton button, AlertInfo info) => ButtonClick?.Invoke(this, new AlertButtonClickEventArgs(button, info));

        public event AlertClickEventHandler AlertClick;
        public event AlertButtonClickEventHandler ButtonClick;
        public event AlertFormEventHandler BeforeFormShow;
        public event AlertFormClosingEventHandler FormClosing;
    }

    public class AlertInfo
    {
        public AlertInfo(string caption, string text) { Caption = caption; Text = text; }

        public AlertInfo(string caption, string text, string hotTrackedText, System.Drawing.Image image, object tag, bool autoCloseFormOnClick)
            : this(caption, text)
        {
            HotTrackedText = hotTrackedText;
            ImageOptions.Image = image;
            Tag = tag;
            AutoCloseFormOnClick = autoCloseFormOnClick;
        }

        /// <summary>The text shown instead of Text while the pointer is over the alert; empty: Text stays.</summary>
        public string HotTrackedText { get; set; }

        /// <summary>Whether a click on the alert closes it.</summary>
        public bool AutoCloseFormOnClick { get; set; }
        public string Caption { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public AlertInfoImageOptions ImageOptions { get; } = new AlertInfoImageOptions();
    }

    public class AlertInfoImageOptions : DevExpress.Utils.ImageOptions
    {
        public AlertFormImagePosition ImagePosition { get; set; }
    }

    public class AlertButton
    {
        public Control Owner { get; internal set; }
        public string Name { get; set; }
        public string Hint { get; set; }
        public DevExpress.Utils.ImageOptions ImageOptions { get; } = new DevExpress.Utils.ImageOptions();
    }

    public class AlertFormCore : Form
    {
        public AlertFormCore(AlertControl control, AlertInfo info) { AlertControl = control; Info = info; }
        public AlertControl AlertControl { get; }
        public AlertInfo Info { get; }
        public Collection<AlertButton> Buttons { get; } = new Collection<AlertButton>();
    }

    public class AlertForm : AlertFormCore
    {
        public AlertForm(AlertControl control, AlertInfo info) : base(control, info) { }
    }

    public class AlertFormEventArgs : EventArgs
    {
        public AlertFormEventArgs(AlertForm form) { AlertForm = form; }
        public AlertForm AlertForm { get; }
    }

    public class AlertClickEventArgs : EventArgs
    {
        public AlertClickEventArgs(AlertInfo info) { Info = info; }
        public AlertInfo Info { get; }
    }

    public class AlertButtonClickEventArgs : EventArgs
    {
        public AlertButtonClickEventArgs(AlertButton button, AlertInfo info) { Button = button; Info = info; }
        public AlertButton Button { get; }
        public AlertInfo Info { get; }
    }

    public class AlertFormClosingEventArgs : EventArgs
    {
        public AlertFormClosingEventArgs(AlertForm form) { AlertForm = form; }
        public AlertForm AlertForm { get; }
    }

    public delegate void AlertClickEventHandler(object sender, AlertClickEventArgs e);
    public delegate void AlertButtonClickEventHandler(object sender, AlertButtonClickEventArgs e);
    public delegate void AlertFormEventHandler(object sender, AlertFormEventArgs e);
    public delegate void AlertFormClosingEventHandler(object sender, AlertFormClosingEventArgs e);
    public enum AlertFormImagePosition { Left }
}
