/*
 * Supplies the XAF WinForms property editors for bool, bool?, char and string members, plus a base
 * class for button-based editors. The boolean editor picks a check-box style from an options
 * attribute and the model's image settings, takes its disabled text color from the active skin,
 * and treats clicks beside the glyph and caption as handled. The image boolean editor swaps in a
 * picture control that flips its value on mouse up and shows the model's true or false image. The
 * button base class routes button clicks, value changes, edit-permission changes and object-space
 * commits to virtual hooks that subclasses override. The char and code editors limit input to one
 * character or host a code control configured from an attribute.
 */
#nullable enable
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.Utils;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.CodeManagement;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor;
using VELTETOR.Enterprise.Xpo;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
#region ReSharper disable once CheckNamespace
namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
	/// <summary>
	/// Registered as the default editor for bool members; the style used by the detail-view control
	/// is fixed once, in the constructor.
	/// </summary>
	[PropertyEditor(typeof(bool), true)]
	public class BooleanPropertyEditor : DevExpress.ExpressApp.Win.Editors.BooleanPropertyEditor
	{
		BooleanEditorOptionsAttribute Attribute { get; set; }
		CheckBoxStyle CheckBoxStyle { get; set; }
		BooleanEdit BooleanEdit { get; set; }
		ComboBoxEdit ComboBoxEdit { get; set; }
		public BooleanPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
		{
			// Members without the options attribute behave as if it asked for the Default style.
			Attribute = model.ModelMember.MemberInfo.FindAttribute<BooleanEditorOptionsAttribute>() ?? new BooleanEditorOptionsAttribute(GeneralCheckBoxStyle.Default);
			// When the model names an image for either value, or the attribute asks for Switch,
			// the detail-view control falls back to Default. CreateRepositoryItem converts the
			// attribute's style without this check.
			if (!string.IsNullOrWhiteSpace(Model.ModelMember.ImageForFalse) || !string.IsNullOrWhiteSpace(Model.ModelMember.ImageForTrue) || Attribute.CheckBoxStyle == GeneralCheckBoxStyle.Switch)
			{
				CheckBoxStyle = ConvertCheckBoxStyle(GeneralCheckBoxStyle.Default);
				return;
			}
			CheckBoxStyle = ConvertCheckBoxStyle(Attribute.CheckBoxStyle);
		}
		protected override object CreateControlCore()
		{
			// The base may return a check editor or a combo box. Whichever it is gets stored so
			// that OnControlCreated can set it up.
			var control = base.CreateControlCore();
			if (control is BooleanEdit booleanEdit)
			{
				BooleanEdit = booleanEdit;
				BooleanEdit.ReadOnly = false; // XAF is screwing around with BooleanPropertyEditor
				BooleanEdit.Enabled = false;  // to enforce getting DisabledLook when XAF is sure it's going to be readonly.
				// A skin change clears the cached color and re-applies it. The Disposed handler
				// removes this subscription again.
				BooleanEdit.LookAndFeel.StyleChanged += LookAndFeel_StyleChanged;
				BooleanEdit.Disposed += BooleanEdit_Disposed;
				UpdateSkinColor();
			}
			else if (control is ComboBoxEdit comboBoxEdit)
			{
				ComboBoxEdit = comboBoxEdit;
			}
			return control;
		}
		void BooleanEdit_Disposed(object? sender, EventArgs e)
		{
			var booleanEdit = sender as BooleanEdit;
			// The look-and-feel object is checked before unsubscribing, since it may already be
			// gone while the control is being disposed.
			if (booleanEdit!.LookAndFeel != null)
			{
				booleanEdit.LookAndFeel.StyleChanged -= LookAndFeel_StyleChanged;
			}
		}
		void LookAndFeel_StyleChanged(object? sender, EventArgs e)
		{
			// Clearing the cache makes UpdateSkinColor read the color from the new skin rather
			// than reuse the old one.
			ForeColorCache = null;
			UpdateSkinColor();
		}
		/// <summary>
		/// Holds the skin color read last; null means it has to be read again.
		/// </summary>
		Color? ForeColorCache { get; set; }
		void UpdateSkinColor()
		{
			if (BooleanEdit != null)
			{
				if (ForeColorCache == null)
				{
					var skin = CommonSkins.GetSkin(BooleanEdit.LookAndFeel.ActiveLookAndFeel);
					// The control is always disabled, so its caption is drawn with
					// AppearanceDisabled, and that appearance takes the skin's menu text color.
					ForeColorCache = skin.Colors[CommonColors.MenuText];
				}
				BooleanEdit.Properties.AppearanceDisabled.ForeColor = ForeColorCache.Value;
			}
		}
		protected override void OnControlCreated()
		{
			base.OnControlCreated();
			if (BooleanEdit != null)
			{
				// The style worked out in the constructor can only be applied once the control
				// exists.
				BooleanEdit.Properties.CheckBoxOptions.Style = CheckBoxStyle;
				BooleanEdit.MouseDown += BooleanEdit_MouseDown;
				BooleanEdit.MouseMove += BooleanEdit_MouseMove;
			}
			else if (ComboBoxEdit != null)
			{
				SetupRepositoryItemBoolComboBoxEdit(ComboBoxEdit.Properties);
			}
		}
		/// <summary>
		/// Builds a hit area that starts at the glyph and is as wide as the caption's right edge.
		/// For example, a glyph at (2,3), 16 high, with text ending at x=120 gives x 2 to 121 and y
		/// 3 to 18. A pointer at (200,10) in a 300-wide control lies outside it, so the check glyph
		/// is reset to its normal, non-hot state.
		/// </summary>
		static void BooleanEdit_MouseMove(object? sender, MouseEventArgs e)
		{
			var control = (BooleanEdit)sender!;
			if (control != null)
			{
				var ci = (CheckEditViewInfo)control.GetViewInfo();
				var textBounds = ci.GetTextBounds();
				var gr = ci.CheckInfo.GlyphRect;
				var r = new Rectangle()
				{
					Location = gr.Location,
					Height = gr.Height,
					Width = textBounds.Right
				};
				// The control's own bounds keep pointer positions outside the control from being
				// acted on.
				var cr = new Rectangle(new Point(0, 0), control.Size);
				if (!r.Contains(e.Location) && cr.Contains(e.Location))
				{
					ci.CheckInfo.State = ObjectState.Normal;
				}
			}
		}
		/// <summary>
		/// Uses the same hit area as MouseMove. A press inside the control but outside the glyph
		/// and caption is marked handled, so clicks on empty space to the right do not reach the
		/// editor's default processing.
		/// </summary>
		static void BooleanEdit_MouseDown(object? sender, MouseEventArgs e)
		{
			var control = (CheckEdit)sender!;
			if (control != null)
			{
				var ci = (CheckEditViewInfo)control.GetViewInfo();
				var gr = ci.CheckInfo.GlyphRect;
				var textBounds = ci.GetTextBounds();
				var r = new Rectangle()
				{
					Location = gr.Location,
					Height = gr.Height,
					Width = textBounds.Right
				};
				var cr = new Rectangle(new Point(0, 0), control.Size);
				if (!r.Contains(e.Location) && cr.Contains(e.Location))
				{
					// Only DevExpress mouse arguments carry a Handled flag; plain arguments pass
					// through unchanged.
					if (e is DXMouseEventArgs args)
					{
						args.Handled = true;
					}
				}
			}
		}
		/// <summary>
		/// Repository items used in lists get the attribute's style directly, without the image or
		/// Switch fallback the constructor applies.
		/// </summary>
		protected override RepositoryItem CreateRepositoryItem()
		{
			var item = base.CreateRepositoryItem();
			if (item is RepositoryItemBooleanEdit booleanEdit)
			{
				booleanEdit.CheckBoxOptions.Style = ConvertCheckBoxStyle(Attribute.CheckBoxStyle);
				return booleanEdit;
			}
			return item;
		}
		protected override void SetupRepositoryItem(RepositoryItem item)
		{
			base.SetupRepositoryItem(item);
			// Repository items get the same image-visibility handling as the combo box used in
			// detail views.
			SetupRepositoryItemBoolComboBoxEdit(item);
		}
		/// <summary>
		/// Only the bool combo box item is changed, and only when the model implements the member
		/// view item interface; anything else is left as the base set it up.
		/// </summary>
		void SetupRepositoryItemBoolComboBoxEdit(RepositoryItem originalRepositoryItem)
		{
			if (originalRepositoryItem is RepositoryItemBoolComboBoxEdit boolComboBoxEdit)
			{
				var modelMember = Model as IElrivioModelCommonMemberViewItem;
				if (modelMember != null)
				{
					// Image centers the glyph, NoImage removes both image lists so only text
					// remains, and any other visibility keeps the defaults.
					if (modelMember.ContentVisibility == ContentVisibility.Image)
					{
						boolComboBoxEdit.GlyphAlignment = HorzAlignment.Center;
					}
					else if (modelMember.ContentVisibility == ContentVisibility.NoImage)
					{
						boolComboBoxEdit.SmallImages = null;
						boolComboBoxEdit.LargeImages = null;
					}
				}
			}
		}
		/// <summary>
		/// For example, a value of 3 maps to CheckBoxStyle 3, while 16 or any negative value yields
		/// Default.
		/// </summary>
		CheckBoxStyle ConvertCheckBoxStyle(GeneralCheckBoxStyle checkBoxStyle)
		{
			var controlStyle = CheckBoxStyle.Default;
			// Both enumerations share the values of the first sixteen styles.
			var styleValue = (int)checkBoxStyle;
			if (styleValue >= 0 && styleValue <= 15)
			{
				controlStyle = (CheckBoxStyle)styleValue;
			}
			return controlStyle;
		}
		protected override void Dispose(bool disposing)
		{
			// The mouse handlers are removed here because Dispose is their only unsubscription
			// point.
			if (BooleanEdit != null)
			{
				BooleanEdit.MouseDown -= BooleanEdit_MouseDown;
				BooleanEdit.MouseMove -= BooleanEdit_MouseMove;
			}
			base.Dispose(disposing);
		}
	}
	/// <summary>
	/// Registered under an alias and not as the default, so a member's model has to select it
	/// explicitly.
	/// </summary>
	[PropertyEditor(typeof(bool), "ELRIVIO ImageBooleanPropertyEditor", false)]
	public class ImageBooleanPropertyEditor : DevExpress.ExpressApp.Win.Editors.BooleanPropertyEditor
	{
		/// <summary>
		/// Created lazily by PictureEdit and then reused for the editor's lifetime.
		/// </summary>
		BooleanPictureEdit pictureEdit;
		public ImageBooleanPropertyEditor(Type objectType, IModelMemberViewItem info) : base(objectType, info)
		{
			// Binding goes through BooleanPictureEdit.Value rather than the usual edit value.
			ControlBindingProperty = "Value";
		}
		BooleanPictureEdit PictureEdit
		{
			get
			{
				if (pictureEdit == null)
				{
					pictureEdit = new BooleanPictureEdit(Model)
					{
						Cursor = Cursors.Hand
					};
					// An empty context menu strip is assigned in place of the picture editor's
					// built-in menu.
					pictureEdit.Properties.ContextMenuStrip = new ContextMenuStrip();
				}
				return pictureEdit;
			}
		}
		protected override object CreateControlCore()
		{
			// The picture control is used only when IsDefinedBoolImages is true; otherwise the
			// base control is created.
			if (IsDefinedBoolImages)
			{
				return PictureEdit;
			}
			return base.CreateControlCore();
		}
		protected override void OnControlValueChanged()
		{
			base.OnControlValueChanged();
		}
		protected override void OnValueStored()
		{
			base.OnValueStored();
		}
		protected override void InitializeAppearance(RepositoryItem item)
		{
			base.InitializeAppearance(item);
		}
		protected override void OnValueRead()
		{
			base.OnValueRead();
		}
	}
	/// <summary>
	/// Hidden from the designer toolbox; it is built in code with the member's model.
	/// </summary>
	[ToolboxItem(false)]
	public class BooleanPictureEdit : PictureEdit
	{
		public IModelMemberViewItem Model { get; private set; }
		public BooleanPictureEdit(IModelMemberViewItem model)
		{
			Model = model;
			BackColor = Color.Transparent;
			// No focus, no border and a transparent background, so only the image shows.
			Properties.AllowFocused = false;
			BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
		}
		ImageInfo trueImageInfo;
		/// <summary>
		/// The image is loaded from the model's image name on first read, and reloaded on later
		/// reads for as long as the result is empty.
		/// </summary>
		ImageInfo TrueImageInfo
		{
			get
			{
				if (trueImageInfo.IsEmpty)
				{
					trueImageInfo = ImageLoader.Instance.GetImageInfo(Model.ImageForTrue);
				}
				return trueImageInfo;
			}
		}
		ImageInfo falseImageInfo;
		ImageInfo FalseImageInfo
		{
			get
			{
				if (falseImageInfo.IsEmpty)
				{
					falseImageInfo = ImageLoader.Instance.GetImageInfo(Model.ImageForFalse);
				}
				return falseImageInfo;
			}
		}
		bool _value;
		public bool Value
		{
			get
			{
				return _value;
			}
			set
			{
				// The image is refreshed when the value changes or no raster image is set yet, so
				// a first assignment of false, which equals the default, still shows the false
				// image.
				var changed = _value != value;
				_value = value;
				if (changed || Image == null)
				{
					UpdatePictureEditImage();
				}
			}
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// Every mouse up, whatever the button, flips the value and redraws the image.
			Value = !Value;
		}
		void UpdatePictureEditImage()
		{
			// The image changes only when both true and false images are available.
			if (!TrueImageInfo.IsEmpty && !FalseImageInfo.IsEmpty)
			{
				var imageInfo = Value ? TrueImageInfo : FalseImageInfo;
				// SVG images are drawn at 16×16. Image stays null on this path, so every Value
				// assignment rebuilds the SVG image. Raster images resize the control to the
				// image's size.
				if (imageInfo.IsSvgImage)
				{
					SvgImage = imageInfo.CreateSvgImage();
					SvgImageSize = new Size(16, 16);
				}
				else if (imageInfo.Image != null)
				{
					Image = imageInfo.Image;
					Size = imageInfo.Image.Size;
				}
			}
		}
	}
	/// <summary>
	/// Default editor for bool? members; it keeps all the style handling of BooleanPropertyEditor.
	/// </summary>
	[PropertyEditor(typeof(bool?), true)]
	public class NullableBooleanPropertyEditor : BooleanPropertyEditor
	{
		public NullableBooleanPropertyEditor(Type objectType, IModelMemberViewItem info) : base(objectType, info) { }
		protected override void SetupRepositoryItem(RepositoryItem item)
		{
			base.SetupRepositoryItem(item);
			if (item is RepositoryItemBooleanEdit booleanEdit)
			{
				// Allowing grayed adds a third check state, used for null values.
				booleanEdit.AllowGrayed = true;
			}
		}
	}
	/// <summary>
	/// Button-based editor base: subclasses add buttons in CreateEditorButtons, handle clicks in
	/// ProcessEditorButtonClick, and enable or disable buttons in UpdateEditorButtonsAvailability.
	/// </summary>
	public abstract class BaseButtonPropertyEditor : DXPropertyEditor, IComplexViewItem
	{
		protected ButtonEdit ButtonEdit { get; private set; }
		protected BaseWinApplication Application { get; private set; }
		protected IElrivioObjectSpace ObjectSpace { get; private set; }
		protected ElrivioMemberInfo ElrivioMemberInfo { get; }
		public BaseButtonPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
		{
			// Member info is converted once, when the editor is constructed.
			ElrivioMemberInfo = MemberInfo.ToElrivioMemberInfo(true);
		}
		protected override object CreateControlCore()
		{
			ButtonEdit = new ButtonEdit();
			return ButtonEdit;
		}
		protected override void OnControlCreated()
		{
			base.OnControlCreated();
			// Begin/EndUpdate batch the button changes into one layout pass.
			ButtonEdit.Properties.BeginUpdate();
			// Remove the default buttons.
			ButtonEdit.Properties.Buttons.Clear();
			ButtonEdit.EditValueChanged += Control_EditValueChanged;
			ButtonEdit.ButtonClick += Control_ButtonClick;
			ButtonEdit.Disposed += Control_Disposed;
			// Buttons are created before availability is evaluated, so the availability hook can
			// see them.
			CreateEditorButtons();
			UpdateEditorButtonsAvailability();
			ButtonEdit.Properties.EndUpdate();
		}
		protected virtual void CreateEditorButtons()
		{
		}
		/// <summary>
		/// A change in edit permission re-evaluates which buttons are available.
		/// </summary>
		protected override void OnAllowEditChanged()
		{
			base.OnAllowEditChanged();
			UpdateEditorButtonsAvailability();
		}
		void Control_Disposed(object? sender, EventArgs e)
		{
			var control = (ButtonEdit)sender!;
			control.Disposed -= Control_Disposed;
			control.EditValueChanged -= Control_EditValueChanged;
			control.ButtonClick -= Control_ButtonClick;
		}
		void ObjectSpace_Committed(object? sender, EventArgs e)
		{
			// Availability is re-evaluated after every commit of the object space.
			UpdateEditorButtonsAvailability();
		}
		void Control_EditValueChanged(object? sender, EventArgs e)
		{
			UpdateEditorButtonsAvailability();
		}
		/// <summary>
		/// Change this method if editor buttons depend on user rights to the objects they perform actions with.
		/// </summary>
		protected virtual void UpdateEditorButtonsAvailability()
		{
		}
		protected virtual void ProcessEditorButtonClick(EditorButton button, string buttonTag)
		{
		}
		void Control_ButtonClick(object? sender, ButtonPressedEventArgs e)
		{
			if (e.Button != null)
				ProcessEditorButtonClick(e.Button, e.Button?.Tag?.ToString()!);
		}
		protected override void Dispose(bool disposing)
		{
			// ObjectSpace is set only once Setup has run, so an editor never set up has nothing to
			// unsubscribe.
			if (ObjectSpace != null)
			{
				ObjectSpace.Committed -= ObjectSpace_Committed;
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// The conversion may yield null; the commit subscription is made only when it does not.
		/// </summary>
		protected virtual void SetupCore(IObjectSpace objectSpace, BaseWinApplication application)
		{
			Application = application;
			ObjectSpace = objectSpace.ToElrivioObjectSpace();
			if (ObjectSpace != null)
			{
				ObjectSpace.Committed += ObjectSpace_Committed;
			}
		}
		void IComplexViewItem.Setup(IObjectSpace objectSpace, XafApplication application)
		{
			// The cast throws InvalidCastException for any application that is not a
			// BaseWinApplication.
			SetupCore(objectSpace, (BaseWinApplication)application);
		}
	}
	/// <summary>
	/// Default editor for char members, built on the string editor and limited to one character.
	/// </summary>
	[PropertyEditor(typeof(char), true)]
	public class ElrivioCharPropertyEditor : StringPropertyEditor, IComplexViewItem
	{
		protected ElrivioEditorButtonHelper EditorButtonHelper { get; } = new();
		protected EditorRefreshHelper EditorRefreshHelper { get; } = new EditorRefreshHelper();

		IElrivioObjectSpace? _objectSpace;
		BaseWinApplication? _application;

		public ElrivioCharPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
		{
		}

		protected override void SetRepositoryItemReadOnly(RepositoryItem item, bool readOnly)
		{
			base.SetRepositoryItemReadOnly(item, readOnly);
			if (item is RepositoryItemTextEdit textEdit)
			{
				// Turning off the mouse wheel stops scrolling over the field from changing its
				// value.
				textEdit.AllowMouseWheel = false;
			}
		}

		protected override void SetupRepositoryItem(RepositoryItem item)
		{
			base.SetupRepositoryItem(item);

			if (item is RepositoryItemSpinEdit spinEdit)
			{
				// Set Increment and value ranges through extension method
				spinEdit.UpdateValueRange(Model);
				// Spin items take their increment and range from the model, and the helper adds
				// its buttons.
				EditorButtonHelper.SetupRepositoryButtonEdit(spinEdit, null);
			}

			if (item is RepositoryItemTextEdit textEdit)
			{
				// Any text-based item accepts a single character.
				textEdit.MaxLength = 1;
			}

		}

		protected override void Dispose(bool disposing)
		{
			// The helpers are disposed before the base editor releases its control.
			EditorButtonHelper.ExecuteDispose();
			EditorRefreshHelper.ExecuteDispose();
			base.Dispose(disposing);
		}
		protected override void OnControlCreated()
		{
			base.OnControlCreated();

			// Text is selected on entering, so typing replaces the single character.
			Control.RegisterSelectTextOnEnter();

			EditorRefreshHelper.OnControlCreated(Control, Model);

		}

		protected override RepositoryItem CreateRepositoryItem()
		{
			RepositoryItem item = base.CreateRepositoryItem();
			if (item is RepositoryItemTextEdit textEdit)
			{
				textEdit.RegisterSelectTextOnEnter();
				textEdit.MaxLength = 1;
			}
			
			return item;
		}
		public void Setup(IObjectSpace objectSpace, XafApplication application)
		{
			_objectSpace = objectSpace.ToElrivioObjectSpace();
			_application = application.ToElrivioXafWinApplication();
			// The converted object space and application are handed to the refresh helper;
			// OnControlCreated separately passes it the control and model.
			EditorRefreshHelper.Setup(_objectSpace, _application);
		}
	}

	/// <summary>
	/// Registered under an alias for string members that have to be chosen explicitly in the model.
	/// </summary>
	[PropertyEditor(typeof(string), "ELRIVIO CodePropertyEditor", false)]
	public class CodePropertyEditor : StringPropertyEditor, IComplexViewItem
	{
		CodeEdit CodeEditor { get; set; }
		CodeEditorOptionsAttribute Options { get; }
		public XafApplication Application { get; private set; }
		public IObjectSpace ObjectSpace { get; private set; }
		public CodePropertyEditor(Type objectType, IModelMemberViewItem info) : base(objectType, info)
		{
			Options = info.ModelMember.MemberInfo.FindAttribute<CodeEditorOptionsAttribute>();
			if (Options == null)
			{
				// Members without the options attribute are edited as plain text.
				Options = new CodeEditorOptionsAttribute(CodeEditorSyntax.Text);
			}
		}
		public void Setup(IObjectSpace objectSpace, XafApplication application)
		{
			ObjectSpace = objectSpace;
			Application = application;
		}
		protected override object CreateControlCore()
		{
			CodeEditor = new();
			return CodeEditor;
		}
		protected override void OnControlCreated()
		{
			base.OnControlCreated();
			// Options are applied after the base setup, once the control from CreateControlCore
			// exists.
			CodeEditor.InitializeEditorByOptions(Options);
		}
	}
}
#endregion
