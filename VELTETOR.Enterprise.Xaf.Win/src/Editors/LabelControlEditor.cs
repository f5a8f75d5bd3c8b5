/*
 * Shows a property value as read-only text in a label that allows HTML and reacts to hyperlinks,
 * with a right-click menu holding one Copy item. CreateControlCore builds the label, a component
 * container, a bar manager and the popup menu. Clicking the menu item copies the label's plain
 * text to the clipboard. Nothing is bound to the control: ReadValueCore converts the value with
 * GetPropertyValueAsString and assigns the result to the label. That conversion tries model
 * captions, enum display text or a name-like member of a persistent object, falls back to
 * ToString, and then applies the model's DisplayFormat if one is set. Setup stores the application
 * used when a hyperlink is clicked.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.DC;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.Utils;
    using DevExpress.ExpressApp.Win.Editors;
    using DevExpress.Xpo.Helpers;
    using DevExpress.Xpo.Metadata;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using VELTETOR.Enterprise;
    using VELTETOR.Enterprise.Xaf.Win.Editors.Label;
    using VELTETOR.Enterprise.Xaf.Win.Localization;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Utils;
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Zobrazení textového řádku pro user friendly text.
    /// </summary>
    [PropertyEditor(typeof(object), "ELRIVIO LabelControlEditor", false)]
    public class LabelControlEditor : WinPropertyEditor, IComplexViewItem
    {
        #region properties

        /// <summary>
        /// <see cref="XafApplication"/>
        /// </summary>
        public XafApplication Application { get; private set; }

        /// <summary>
        /// The ObjectSpace used by the view.
        /// </summary>
        public IElrivioObjectSpace ObjectSpace { get; private set; }

        #endregion

        #region fields

        /// <summary>
        /// These bar components are created only in CreateControlCore, so they are null before the
        /// control exists; Dispose checks BarManager for that reason.
        /// </summary>
        private BarButtonItem CopyButtonItem { get; set; }
        private System.ComponentModel.Container Components { get; set; }
        private BarManager BarManager { get; set; }
        private BarDockControl barDockControlTop { get; set; }
        private BarDockControl barDockControlBottom { get; set; }
        private BarDockControl barDockControlLeft { get; set; }
        private BarDockControl barDockControlRight { get; set; }
        private PopupMenu PopupMenu { get; set; }
        /// <summary>
        /// This holds the label that ReadValueCore writes into and that the bar manager targets.
        /// </summary>
        private ElrivioLabelControl control { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// ctor
        /// </summary>
        public LabelControlEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }

        #endregion

        #region methods
        /// <summary>
        /// Creates the actual control (editor).
        /// </summary>
        protected override object CreateControlCore()
        {
            control = new ElrivioLabelControl();
            control.AllowHtmlString = true;
            control.Dock = DockStyle.Fill;
            control.AutoSizeMode = LabelAutoSizeMode.Vertical;
            // A null binding property keeps the base editor from binding the value to the control,
            // so the text is set only in ReadValueCore.
            ControlBindingProperty = null;
            control.HyperlinkClick += Control_HyperlinkClick;

            // The container is passed to the popup menu and bar manager constructors and so owns
            // both components.
            Components = new System.ComponentModel.Container();
            this.CopyButtonItem = new BarButtonItem();
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.PopupMenu = new PopupMenu(Components);
            // CopyButtonItem
            this.CopyButtonItem.Caption = LocalizationResource.Copy;
            // The one item gets Id 0, and MaxItemId 1 below tells the manager which Id comes next.
            this.CopyButtonItem.Id = 0;
            // BarManager
            this.BarManager = new BarManager(Components);
            this.BarManager.DockControls.Add(barDockControlTop);
            this.BarManager.DockControls.Add(barDockControlBottom);
            this.BarManager.DockControls.Add(barDockControlLeft);
            this.BarManager.DockControls.Add(barDockControlRight);
            this.BarManager.ItemClick += BarManager_ItemClick;
            this.BarManager.Form = Control;
            this.BarManager.Items.AddRange(new BarItem[] { this.CopyButtonItem });
            this.PopupMenu.AddItem(this.CopyButtonItem);
            this.BarManager.MaxItemId = 1;
            this.PopupMenu.Manager = this.BarManager;
            // This later assignment is the one that stays, and BarManager_ItemClick depends on
            // Form being the label to find the text to copy.
            this.BarManager.Form = this.control;
            // Right-clicking the label opens the popup menu with the Copy item.
            this.BarManager.SetPopupContextMenu(this.control, this.PopupMenu);
            return control;
        }

        /// <summary>
        /// Click na kontextové menu - akce.
        /// </summary>
        private void BarManager_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The manager holds only the Copy item, so any item click copies. Nothing happens
            // unless the manager's Form is a LabelControl.
            if (sender is BarManager barManager && barManager.Form != null && barManager.Form is LabelControl labelControl)
            {
                // PlainText is the label text without HTML tags. When it is blank, the raw Text,
                // which may include markup, is copied instead.
                string textToCopy = labelControl.PlainText;
                if (string.IsNullOrWhiteSpace(textToCopy))
                    textToCopy = labelControl.Text;
                Clipboard.SetDataObject(textToCopy);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // BarManager is null when the control was never created.
            if (BarManager != null)
            {
                BarManager.ItemClick -= BarManager_ItemClick;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Otevření URL.
        /// </summary>
        private void Control_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            // Application comes from Setup, and the clicked link is passed to the application's
            // URI handling.
            Application.ToElrivioXafApplication().HandleApplicationUri(e.Link);
        }

        /// <summary>
        /// Načte hodnoty do kontrolky (<see cref="PropertyValue"/>).
        /// </summary>
        protected override void ReadValueCore()
        {
            // Since there is no binding, the value is pushed into the label by hand after the base
            // has read it.
            base.ReadValueCore();
            control.Text = GetPropertyValueAsString();
        }

        /// <summary>
        /// Vrací hodnotu property jako string, pokud je to možné.
        /// </summary>
        private string GetPropertyValueAsString()
        {
            // Text stays null until a branch finds a caption or a name; null later triggers the
            // ToString fallback.
            string? text = null;
            if (PropertyValue != null)
            {
                if (PropertyValue is bool boolPropertyValue)
                {
                    if (boolPropertyValue && !string.IsNullOrWhiteSpace(Model.CaptionForTrue))
                    {
                        text = Model.CaptionForTrue;
                    }
                    else if (!string.IsNullOrWhiteSpace(Model.CaptionForFalse))
                    {
                        text = Model.CaptionForFalse;
                    }
                }
                else if (PropertyValue is Enum)
                {
                    // When an enum has blank display text, nothing is set here and ToString is
                    // used below.
                    if (!string.IsNullOrWhiteSpace(CaptionHelper.GetDisplayText(PropertyValue)))
                    {
                        text = CaptionHelper.GetDisplayText(PropertyValue);
                    }
                }
                else if (PropertyValue is ISessionProvider sessionProvider)
                {
                    // For persistent objects the XPO class info is looked up through the object's
                    // own session; without a session there is no class info and the value falls
                    // back to ToString.
                    Type type = PropertyValue.GetType();
                    var session = sessionProvider.Session;
                    XPClassInfo itemClassInfo = null;
                    if (session != null)
                    {
                        itemClassInfo = session.GetClassInfo(type);
                    }
                    if (itemClassInfo != null)
                    {
                        // When XafDefaultProperty is present, only its named member is tried. If
                        // that member is missing or its value is null, the Name search below is
                        // not used.
                        var attribute = itemClassInfo.FindAttributeInfo(typeof(XafDefaultPropertyAttribute));
                        if (attribute != null)
                        {
                            var defaultPropertyAttribute = attribute as XafDefaultPropertyAttribute;
                            var member = itemClassInfo.FindMember(defaultPropertyAttribute.Name);
                            if (member != null)
                            {
                                object memberValue = member.GetValue(PropertyValue);
                                if (memberValue != null)
                                {
                                    text = memberValue.ToString();
                                }
                            }
                        }
                        else
                        {
                            // Without the attribute, a member called Name is tried. If there is
                            // none, the first member in Members order whose name contains "name"
                            // or "Name" and has a non-null value is used, so "FullName" or
                            // "username" match but "NAME" does not.
                            var member = itemClassInfo.FindMember("Name");
                            if (member != null)
                            {
                                object memberValue = member.GetValue(PropertyValue);
                                if (memberValue != null)
                                {
                                    text = memberValue.ToString();
                                }
                            }
                            else
                            {
                                foreach (var item in itemClassInfo.Members)
                                {
                                    if (item.Name != null && (item.Name.Contains("name") || item.Name.Contains("Name")))
                                    {
                                        object memberValue = item.GetValue(PropertyValue);
                                        if (memberValue != null)
                                        {
                                            text = memberValue.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // When nothing matched, the raw value is formatted instead of its string. For
                // example, the decimal 1234.5 with DisplayFormat "{0:N2}" formats as a number,
                // giving "1,234.50" in an en-US culture.
                object? formatValue = text;
                if (text == null)
                {
                    text = PropertyValue.ToString();
                    formatValue = PropertyValue;
                }
                if (!string.IsNullOrEmpty(Model.DisplayFormat))
                {
                    try
                    {
                        // A format without "{0" is rejected. That exception and any
                        // FormatException from string.Format are caught below and rethrown with
                        // the property name and the original exception as inner exception.
                        if (!Model.DisplayFormat.Contains("{0"))
                        {
                            throw new FormatException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_LabelControlEditor_GetPropertyValueAsString_NoFormatCharacters, Model.DisplayFormat));
                        }
                        text = string.Format(Model.DisplayFormat, formatValue);
                    }
                    catch (FormatException ex)
                    {
                        throw new FormatException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_LabelControlEditor_GetPropertyValueAsString_WrongSettings, PropertyName), ex);
                    }
                }
            }
            if (text == null && PropertyValue != null)
            {
                text = PropertyValue.ToString();
            }


            // The result is null when the property value is null, and the label text is then set
            // to null.
            return text;
        }

        /// <summary>
        /// Setup controler.
        /// </summary>
        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            Application = application;
            // The application is stored as given, while the object space goes through
            // ThrowIfNotType for IElrivioObjectSpace.
            ObjectSpace = ElrivioArgumentException.ThrowIfNotType<IElrivioObjectSpace>(objectSpace, nameof(objectSpace));
        }

        #endregion
    }
}
