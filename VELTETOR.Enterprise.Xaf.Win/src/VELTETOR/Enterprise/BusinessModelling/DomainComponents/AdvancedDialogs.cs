/*
 * Non-persistent dialog objects for XAF views, each built on a session, whose properties go
 * through SetPropertyValue so that views and rules see every change. Three of them override
 * OnChanged to derive one property from another. AddCustomColumnDialog parses the typed expression
 * and maps its resolved type to a column data type. DisplayFormatDialog keeps the chosen standard
 * format and the display format text in step, using two guard flags. InfoGroupLayoutDialog copies
 * text between the dialog and the selected language entry. NewLinkDialog checks link characters
 * against a fixed allowed set and can strip the rest, and ApplicationTranslationOptions only
 * carries flags for the caller to read.
 */
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Exceptions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Core;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Templates;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.NonPersistent;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.Code.CustomProperties;
using VELTETOR.Enterprise.Xaf.Win.BusinessObjects;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Unbound;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// Dialog pro aplikační překlady.
/// </summary>
[DomainComponent]
[TypeId("13608abc-1730-4b60-854d-362fe9448d66")]
[RemoveXafView(RemoveViewType.New | RemoveViewType.Delete)]
public class ApplicationTranslationOptions : BaseNonPersistentClass,
    Xaf.Code.Globalization.IApplicationTranslationOptions
{
    /// <summary>
    /// Only SetModelAspect writes this field, because the ModelAspect property has no setter.
    /// </summary>
    private string _modelAspect;
    /// <summary>
    /// All five flags start true, so every part is selected unless the user clears it in the
    /// dialog.
    /// </summary>
    private bool _businessModel = true;
    private bool _enums = true;
    private bool _navigation = true;
    private bool _xafActions = true;
    private bool _layoutTabs = true;

    /// <summary>
    /// Přeložit aspekt aplikačního Modelu.
    /// </summary>
    public string ModelAspect => _modelAspect;

    /// <summary>
    /// Assigns the field directly instead of going through SetPropertyValue, so no property-changed
    /// notification is raised for ModelAspect.
    /// </summary>
    public void SetModelAspect(string value)
    {
        _modelAspect = value;
    }

    /// <summary>
    /// Modelovaný podnikatelský model.
    /// </summary>
    public bool BusinessModel
    {
        get => _businessModel;
        set => SetPropertyValue(nameof(BusinessModel), ref _businessModel, value);
    }

    /// <summary>
    /// Entity - Enums.
    /// </summary>
    public bool Enums
    {
        get => _enums;
        set => SetPropertyValue(nameof(Enums), ref _enums, value);
    }

    /// <summary>
    /// Hierarchie aplikace.
    /// </summary>
    public bool Navigation
    {
        get => _navigation;
        set => SetPropertyValue(nameof(Navigation), ref _navigation, value);
    }

    /// <summary>
    /// Akce v aplikaci.
    /// </summary>
    public bool XafActions
    {
        get => _xafActions;
        set => SetPropertyValue(nameof(XafActions), ref _xafActions, value);
    }

    /// <summary>
    /// Rozložení detailních zobrazení.
    /// </summary>
    public bool Layout
    {
        // Layout is backed by _layoutTabs, so the property and field names differ.
        get => _layoutTabs;
        set => SetPropertyValue(nameof(Layout), ref _layoutTabs, value);
    }

    public ApplicationTranslationOptions(DevExpress.Xpo.Session session) : base(session)
    {
    }
}

/// <summary>
/// Dialog pro založení nového názvu a odkazu.
/// </summary>
[DomainComponent]
[TypeId("d58b4fa8-e195-4317-a368-7f6511d089ae")]
[RuleCriteria("TargetLink_contains_invalid_characters", DefaultContexts.Save,
    "IsValidTargetLink=True", SkipNullOrEmptyValues = true, UsedProperties = "TargetLink",
    CustomMessageTemplate = "Odkaz obsahuje neplatné znaky.", Name = "Odkaz obsahuje neplatné znaky")]
public class NewLinkDialog : BaseNonPersistentClass
{
    #region Name

    private string name;
    public const string NamePropertyName = "Name";
    public const int NamePropertySize = 255;

    [Size(NamePropertySize)]
    [RuleRequiredField("NewLinkDialog_Name_Název_je_nutné_zadat", DefaultContexts.Save, "Název je nutné zadat.",
        CustomMessageTemplate = "Název je nutné zadat.", Name = "Název je nutné zadat")]
    public string Name
    {
        get => name;
        // The value passes through TrimToEmptyString before it is stored, so the required-field
        // rule sees the trimmed text.
        set => SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
    }

    #endregion

    #region TargetLink

    private string targetLink;
    public const string TargetLinkPropertyName = "TargetLink";
    public const int TargetLinkPropertySize = 255;

    [Size(TargetLinkPropertySize)]
    [RuleRequiredField("NewLinkDialog_TargetLink___Je_nutné_zadat_odkaz_pro_založení_dokumentu", DefaultContexts.Save,
        "Je nutné zadat odkaz pro založení dokumentu.", CustomMessageTemplate = "Je nutné zadat odkaz pro založení dokumentu.",
        Name = "Je nutné zadat odkaz pro založení dokumentu.")]
    [EditorAlias("ELRIVIO UriPropertyEditor")]
    public string TargetLink
    {
        get => targetLink;
        set => SetPropertyValue(TargetLinkPropertyName, ref targetLink, value.TrimToEmptyString());
    }

    /// <summary>
    /// IsValidTargetLink is hidden in every view and exists for the class-level RuleCriteria
    /// "IsValidTargetLink=True". That rule checks it on Save through Document.ValidateLink, not
    /// through IsValidLink below, and skips the check when the link is empty.
    /// </summary>
    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    [VisibleInLookupListView(false)]
    public bool IsValidTargetLink => BusinessModelling.Document.ValidateLink(TargetLink);

    #endregion

    public NewLinkDialog(DevExpress.Xpo.Session alternativeSession) :
        base(alternativeSession)
    {
    }

    /// <summary>
    /// Is valid link.
    /// </summary>
    public bool IsValidLink()
    {
        // Except yields the distinct characters of TargetLink that are not in the allowed set, and
        // any such character makes the result false. For example, "a b^" leaves '^' and returns
        // false, and an empty link returns true.
        return !TargetLink.ToCharArray().Except("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 -._~:\\/?#[]@!$&'()*+,;=").Any();
    }

    /// <summary>
    /// Convert to valid link.
    /// </summary>
    public void ConvertToValidLink()
    {
        // Keeps only the characters from the same allowed set that IsValidLink uses, in their
        // original order, so "abc<d>" becomes "abcd" and IsValidLink then returns true.
        var result = new System.Text.StringBuilder();
        foreach (var i in TargetLink)
        {
            if ("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 -._~:\\/?#[]@!$&'()*+,;=".Contains(i))
                result.Append(i);
        }

        // Assigning through the property trims the value again and raises the change notification
        // for TargetLink.
        TargetLink = result.ToString();
    }
}

/// <summary>
/// Dialog pro přidání vlastního sloupce.
/// </summary>
[DomainComponent]
[AppearanceRule("AddCustomColumnDialog_Expression", Visibility = ViewItemVisibility.Show, Criteria = "Source != 1",
    TargetItems = "Expression, ExpressionResult, Caption, DisplayFormat")]
[AppearanceRule("AddCustomColumnDialog_Schema", Visibility = ViewItemVisibility.Show, Criteria = "Source != 0",
    TargetItems = "CustomProperties, Path")]
[TypeId("74d1a5f8-9c31-4269-a21e-32e681c1aabc")]
public class AddCustomColumnDialog : BaseNonPersistentClass
{
    /// <summary>
    /// Source is compared with the values 0 and 1 in the class appearance rules and in the
    /// TargetCriteria of the required-field rules. Caption, Expression and ExpressionResult are
    /// required only when Source = 1, and ImmediatePostData makes the view re-evaluate these rules
    /// as soon as Source changes.
    /// </summary>
    private CustomColumnSource _source;
    private string _caption;
    private string _expression;
    /// <summary>
    /// OnChanged fills this field from Expression, and a null value means no supported result type
    /// could be derived.
    /// </summary>
    private UnboundColumnDataType? _expressionResulte;
    private string _displayFormat;

    /// <summary>
    /// Je nastaven zdroj.
    /// </summary>
    [ImmediatePostData]
    public CustomColumnSource Source
    {
        get => _source;
        set => SetPropertyValue(nameof(Source), ref _source, value);
    }

    /// <summary>
    /// Popisek pole.
    /// </summary>
    [RuleRequiredField("AddCustomColumnDialog_Caption", DefaultContexts.Save, TargetCriteria = "Source = 1")]
    public string Caption
    {
        get => _caption;
        set => SetPropertyValue(nameof(Caption), ref _caption, value.TrimToNull());
    }

    /// <summary>
    /// Je zadaný výraz.
    /// </summary>
    [Size(SizeAttribute.Unlimited)]
    [RuleRequiredField("AddCustomColumnDialog_Expression", DefaultContexts.Save, TargetCriteria = "Source = 1")]
    [ElementTypeProperty("ExpressionTypeSource")]
    public string Expression
    {
        get => _expression;
        set => SetPropertyValue(nameof(Expression), ref _expression, value.TrimToNull());
    }

    /// <summary>
    /// ExpressionTypeSource is the class type the column is added to, and Expression names it
    /// through ElementTypeProperty so that expression editing works against that type.
    /// </summary>
    [Browsable(false)]
    public Type ExpressionTypeSource { get; }

    /// <summary>
    /// Resolver is built from the same classInfo as ExpressionTypeSource and gives OnChanged the
    /// result type of a parsed expression.
    /// </summary>
    private CriteriaTypeResolver Resolver { get; }

    /// <summary>
    /// Je uvedený výsledek výrazu.
    /// </summary>
    [RuleRequiredField("AddCustomColumnDialog_ExpressionResult", DefaultContexts.Save,
        TargetCriteria = "Source = 1 AND IsNullOrEmpty(Expression) = False")]
    public UnboundColumnDataType? ExpressionResult
    {
        get => _expressionResulte;
        set => SetPropertyValue(nameof(ExpressionResult), ref _expressionResulte, value);
    }

    /// <summary>
    /// Display format.
    /// </summary>
    public string DisplayFormat
    {
        get => _displayFormat;
        set => SetPropertyValue(nameof(DisplayFormat), ref _displayFormat, value.TrimToNull());
    }

    /// <summary>
    /// Je vybraná cesta.
    /// </summary>
    public ElrivioComboBoxObject<CustomSchemaPath> Path { get; }

    /// <summary>
    /// Jsou zobrazovány vlastnosti pro vybranou cestu.
    /// </summary>
    public XPCollection<CustomProperty> CustomProperties { get; }

    /// <summary>
    /// Vybrané vlastnosti.
    /// </summary>
    [Browsable(false)]
    public List<CustomProperty> SelectedCustomProperties { get; }

    public AddCustomColumnDialog(IElrivioSession session, DevExpress.Xpo.Metadata.XPClassInfo classInfo) : base(session)
    {
        // The callback re-raises a change for Path whenever the combo-box selection changes, so
        // the view refreshes.
        Path = new ElrivioComboBoxObject<CustomSchemaPath>(() =>
        {
            RaisePropertyChangedEvent(nameof(Path));
        });

        var caption = XpoCache.FindTranslation(classInfo.ClassType, null, null);
        // The first item is the current class, labelled with its translated caption and carrying a
        // null value to stand for that class itself.
        Path.AddItem("Aktuální typ - " + caption, null, true);

        // The collection is created on the underlying XPO Session of the given IElrivioSession.
        CustomProperties = new XPCollection<CustomProperty>(session.Session);

        ExpressionTypeSource = classInfo.ClassType;
        Resolver = new CriteriaTypeResolver(classInfo);
        SelectedCustomProperties = new List<CustomProperty>(20);
        // The dialog opens with the CustomSchema source selected.
        Source = CustomColumnSource.CustomSchema;
    }

    protected override void OnChanged(string propertyName, object oldValue, object newValue)
    {
        base.OnChanged(propertyName, oldValue, newValue);

        // Only an Expression change drives this derivation; changes to every other property just
        // pass through to the base.
        if (propertyName == nameof(Expression))
        {
            if (string.IsNullOrWhiteSpace(Expression))
            {
                // A blank expression clears the result type. The required rule on ExpressionResult
                // also stops applying then, because its TargetCriteria needs a non-empty
                // Expression.
                ExpressionResult = null;
            }
            else
            {
                // Parse throws on malformed expression text; such text leaves no derived result
                // type.
                try
                {
                    var criteria = CriteriaOperator.Parse(Expression);
                    // If the resolver returns typeof(decimal?), for example, GetDataType sets
                    // ExpressionResult to Decimal. Only CriteriaParserException is caught here, so
                    // other exceptions from Parse or Resolve reach the caller.
                    var type = Resolver.Resolve(criteria);
                    ExpressionResult = GetDataType(type);
                }
                catch (CriteriaParserException)
                {
                    ExpressionResult = null;
                }
            }
        }
    }

    /// <summary>
    /// Each nullable type maps to the same kind as its non-nullable form. A type not listed, or a
    /// null type, falls through every check.
    /// </summary>
    private UnboundColumnDataType? GetDataType(Type type)
    {
        if (type == typeof(int))
            return UnboundColumnDataType.Integer;

        if (type == typeof(int?))
            return UnboundColumnDataType.Integer;

        if (type == typeof(double))
            return UnboundColumnDataType.Double;

        if (type == typeof(double?))
            return UnboundColumnDataType.Double;

        if (type == typeof(decimal))
            return UnboundColumnDataType.Decimal;

        if (type == typeof(decimal?))
            return UnboundColumnDataType.Decimal;

        if (type == typeof(DateTime))
            return UnboundColumnDataType.DateTime;

        if (type == typeof(DateTime?))
            return UnboundColumnDataType.DateTime;

        if (type == typeof(string))
            return UnboundColumnDataType.String;

        if (type == typeof(bool))
            return UnboundColumnDataType.Boolean;

        if (type == typeof(bool?))
            return UnboundColumnDataType.Boolean;

        // An unmapped type leaves ExpressionResult null, so the required rule asks the user to
        // choose one when Source = 1.
        return null;
    }

    public void SetSelection(IEnumerable<CustomProperty> enumerable)
    {
        // The call replaces the previous selection instead of adding to it, and a null argument
        // leaves the selection empty.
        SelectedCustomProperties.Clear();
        if (enumerable != null)
            SelectedCustomProperties.AddRange(enumerable);
    }
}

/// <summary>
/// Dialog pro nastavení zobrazovaného formátu.
/// </summary>
[DomainComponent]
[TypeId("d6aa1d40-871f-4a15-98a0-feb4df1011d0")]
[AppearanceRule("EditMask_Visibility", AppearanceItemType.ViewItem, Context = "Any", Criteria = "IsSystemAccount == False OR ApplicationModelPosition != 2",
    Visibility = ViewItemVisibility.Show, TargetItems = "EditMask")]
[RemoveXafView(RemoveViewType.New | RemoveViewType.Delete)]
public class DisplayFormatDialog : BaseNonPersistentClass,
    IDisabledRefreshAction
{
    /// <summary>
    /// The Language combo box is created on first read, and its callback raises a change for
    /// Language when the selection changes.
    /// </summary>
    private ElrivioComboBoxObject<string> _language;
    private ApplicationModelPosition _applicationModelPosition;
    private StandardFormatString _standardFormat;
    private string _editMask;
    /// <summary>
    /// DisplayFormat starts as an empty string rather than null.
    /// </summary>
    private string _displayFormat = string.Empty;
    /// <summary>
    /// These two flags stop the mutual update in OnChanged from bouncing back. A StandardFormat
    /// change writes DisplayFormat without looking the standard format up again, and a
    /// DisplayFormat change picks StandardFormat without overwriting the text.
    /// </summary>
    private bool _changingByStandardFormat;
    private bool _changingByUser;

    /// <summary>
    /// Language selection.
    /// </summary>
    [Appearance("Language_Visibility", Criteria = "IsSystemAccount == False", Visibility = ViewItemVisibility.Show)]
    public ElrivioComboBoxObject<string> Language
    {
        get
        {
            if (_language == null)
            {
                _language = new ElrivioComboBoxObject<string>(() =>
                {
                    RaisePropertyChangedEvent(nameof(Language));
                });
            }
            return _language;
        }
    }

    /// <summary>
    /// Position in ApplicationModel.
    /// </summary>
    [Appearance("ApplicationModelPosition_Visibility", Criteria = "IsSystemAccount == False", Visibility = ViewItemVisibility.Show)]
    [ImmediatePostData]
    public ApplicationModelPosition ApplicationModelPosition
    {
        get => _applicationModelPosition;
        set => SetPropertyValue(nameof(ApplicationModelPosition), ref _applicationModelPosition, value);
    }

    /// <summary>
    /// The lookup offers only the entries in StandardFormatSourceList, and new entries cannot be
    /// created or opened from it.
    /// </summary>
    [LookupEditorOptions(true, true, true, null, null, AllowNew = false, AllowOpen = false)]
    [DataSourceProperty(nameof(StandardFormatSourceList))]
    public StandardFormatString StandardFormat
    {
        get => _standardFormat;
        set => SetPropertyValue(nameof(StandardFormat), ref _standardFormat, value);
    }

    [RuleRequiredField("DisplayFormatDialog_DisplayFormat", DefaultContexts.Save)]
    public string DisplayFormat
    {
        get => _displayFormat;
        set => SetPropertyValue(nameof(DisplayFormat), ref _displayFormat, value);
    }

    public string EditMask
    {
        get => _editMask;
        set => SetPropertyValue(nameof(EditMask), ref _editMask, value);
    }

    [Browsable(false)]
    public ElrivioGridColumn Column
    {
        get;
        set;
    }

    [Browsable(false)]
    public List<StandardFormatString> StandardFormatSourceList { get; } = new(50);

    /// <summary>
    /// IsSystemAccount casts the session to ICurrentUserProvider. The appearance rules use it to
    /// show Language and ApplicationModelPosition only for non-system accounts, and to show
    /// EditMask unless it is a system account with ApplicationModelPosition equal to 2.
    /// </summary>
    [Browsable(false)]
    public bool IsSystemAccount => ((ICurrentUserProvider)base.ElrivioSession).HasCurrentUserSystemAccount();

    public DisplayFormatDialog(DevExpress.Xpo.Session session) : base(session)
    {
    }

    protected override void OnChanged(string propertyName, object oldValue, object newValue)
    {
        base.OnChanged(propertyName, oldValue, newValue);

        // Picking a standard format whose DisplayFormat is "{0:N2}" copies "{0:N2}" into
        // DisplayFormat while _changingByStandardFormat is set. A null selection copies null into
        // DisplayFormat.
        if (propertyName == nameof(StandardFormat))
        {
            if (!_changingByUser)
            {
                try
                {
                    _changingByStandardFormat = true;

                    DisplayFormat = (newValue as StandardFormatString)?.DisplayFormat;
                }
                finally
                {
                    // The flag is reset in finally, so a throwing setter cannot leave later
                    // DisplayFormat edits ignored.
                    _changingByStandardFormat = false;
                }
            }
        }
        else if (propertyName == nameof(DisplayFormat))
        {
            if (!_changingByStandardFormat)
            {
                try
                {
                    _changingByUser = true;
                    // Typed text that matches an entry exactly selects that entry, and text with
                    // no match sets StandardFormat to null.
                    StandardFormat = StandardFormatSourceList.FirstOrDefault(x => x.DisplayFormat == DisplayFormat);
                }
                finally
                {
                    // The flag is reset in finally for the same reason as in the StandardFormat
                    // branch.
                    _changingByUser = false;
                }
            }
        }
    }
}

/// <summary>
/// Dialog pro úpravu textu a obrázku informační skupiny.
/// </summary>
[DomainComponent]
[TypeId("112b7fd7-773f-4969-afbf-6a03bf1ad3cd")]
[RemoveXafView(RemoveViewType.New | RemoveViewType.Delete)]
public class InfoGroupLayoutDialog : BaseNonPersistentClass
{
    private string imageName;
    private InfoLanguage language;
    private string text;

    /// <summary>
    /// Item in Layout.
    /// </summary>
    public InfoGroupLayoutItem Item { get; }


    /// <summary>
    /// Name of image.
    /// </summary>
    [ImmediatePostData]
    public string ImageName
    {
        get => imageName;
        set => SetPropertyValue(nameof(ImageName), ref imageName, value);
    }

    /// <summary>
    /// Current language.
    /// </summary>
    [ImmediatePostData]
    [DataSourceProperty(nameof(SupportedLanguages))]
    public InfoLanguage Language
    {
        get => language;
        set => SetPropertyValue(nameof(Language), ref language, value);
    }

    /// <summary>
    /// Text for language.
    /// </summary>
    [Size(5000)]
    public string Text
    {
        get => text;
        set => SetPropertyValue(nameof(Text), ref text, value);
    }

    [Browsable(false)]
    public List<InfoLanguage> SupportedLanguages { get; } = [];

    public InfoGroupLayoutDialog(IElrivioSession session, InfoGroupLayoutItem item) : base(session)
    {
        Item = item;
    }

    protected override void OnChanged(string propertyName, object oldValue, object newValue)
    {
        base.OnChanged(propertyName, oldValue, newValue);

        // Each edit is written into the selected language entry, so every language keeps its own
        // text while the user switches between them.
        if (propertyName == nameof(Text) && Language != null)
        {
            Language.Text = Text;
        }

        if (propertyName == nameof(Language))
        {
            // Switching the language loads that language's text into Text. This re-enters
            // OnChanged and writes the same value back to the new entry. A null Language empties
            // Text, and nothing is written back.
            Text = Language?.Text;
        }
    }
}
