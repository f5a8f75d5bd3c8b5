/*
 * Turns a rule set validation result into display objects for a dialog. ValidationResultDialog
 * keeps only result items whose outcome ranks above Valid and wraps each one in
 * ElrivioDisplayableValidationResultItem, which shares the dialog's session. The wrapper forwards
 * the item's outcome, message, rule, context and target, and builds a formatted target caption on
 * first read. The dialog also supplies localized text and a validation image that is loaded once
 * and cached as bytes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System.Collections.Generic;
using DevExpress.ExpressApp.Utils;
using System.IO;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

[DomainComponent]
[TypeId("5eb4e6fe-c5c3-48eb-9d58-51d9078759b5")]
[RemoveXafView(RemoveViewType.DetailView|RemoveViewType.ListView|RemoveViewType.ObjectView)]
public class ElrivioDisplayableValidationResultItem : BaseNonPersistentClass
{
    /// <summary>
    /// Cache for TargetCaption. It is filled on first read and reused while it is non-empty; an
    /// empty value triggers a rebuild.
    /// </summary>
    private string targetCaption;
    private RuleSetValidationResultItem ResultItem { get; set; }

    [System.ComponentModel.DisplayName("State")]
    public ValidationOutcome Outcome => ResultItem.ValidationOutcome;

    public string ErrorMessage => ResultItem.ErrorMessage;

    public string RuleName => ResultItem.RuleName;
    
    public ContextIdentifier ContextId => ResultItem.ContextId;

    [Browsable(false)]
    public IRule Rule => ResultItem.Rule;

    [System.ComponentModel.DisplayName("Target")]
    public string TargetCaption
    {
        get => string.IsNullOrEmpty(targetCaption) ? targetCaption = BuildTargetCaption() : targetCaption;
    }

    [Browsable(false)]
    public object Target => ResultItem.Target;

    public ElrivioDisplayableValidationResultItem(RuleSetValidationResultItem resultItem, Session session) : base(session)
    {
        // A null item is rejected here because every forwarding property dereferences it.
        ElrivioArgumentException.ThrowIfNull(resultItem, nameof(resultItem));
        this.ResultItem = resultItem;
    }

    private string BuildTargetCaption()
    {
        // Builds a template rather than a final string: the default member and the friendly or key
        // member go in as {Member} placeholders, which ObjectFormatter.Format fills from Target.
        // For a type with default member Name and key Oid, the template is '{Name}' (class
        // caption, {Oid}).
        ElrivioTypeInfo typeInfo = XpoCache.FindTypeInfo(Target.GetType());
        var objectCaptionBuilder = new System.Text.StringBuilder();
        objectCaptionBuilder.Append('\'');
        IMemberInfo defaultMember = typeInfo.Source.DefaultMember;
        if (defaultMember != null)
        {
            objectCaptionBuilder.Append("{" + defaultMember.Name + "}");
        }
        else
        {
            // Without a default member, Target's ToString text is put into the template as it is.
            objectCaptionBuilder.Append(Target.ToString());
        }
        objectCaptionBuilder.Append("' (" + CaptionHelper.GetClassCaption(typeInfo.FullName));
        string friendlyKeyMemberName = FriendlyKeyPropertyAttribute.FindFriendlyKeyMemberName(typeInfo.Source, true);
        // The friendly key member wins and the plain key member is the fallback. With neither, the
        // key part is left out and only the class caption appears in the parentheses.
        if (string.IsNullOrEmpty(friendlyKeyMemberName) && typeInfo.Source.KeyMember != null)
        {
            friendlyKeyMemberName = typeInfo.Source.KeyMember.Name;
        }
        if (!string.IsNullOrEmpty(friendlyKeyMemberName))
        {
            objectCaptionBuilder.Append(", {" + friendlyKeyMemberName + "}");
        }
        objectCaptionBuilder.Append(')');
        return ObjectFormatter.Format(objectCaptionBuilder.ToString(), Target);
    }
}

[DomainComponent]
[RemoveXafView(RemoveViewType.All)]
[TypeId("f78dd3ea-e67e-4bbf-a6b8-27f2148363b3")]
public class ValidationResultDialog : BaseNonPersistentClass
{
    private byte[] staticImage;

    public string StaticText => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_BusinessModelling_Validation_ValidationResultDialog_StaticText;

    [ElrivioImageEditor(ImageSizeMode = ImageSizeMode.Zoom)]
    public byte[] StaticImage
    {
        get
        {
            // The image is loaded once and cached. If it is empty, the field stays null and the
            // lookup repeats on the next read.
            if (staticImage == null)
            {
                ImageInfo image = ImageLoader.Instance.GetImageInfo("State_Validation_Invalid");
                if (!image.IsEmpty)
                {
                    // SVG images already carry bytes. Raster images are saved into a memory stream
                    // in their own format to produce them.
                    if (image.IsSvgImage)
                        staticImage = image.ImageBytes;
                    else
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            image.Image.Save(stream, image.Image.ImageFormat);
                            staticImage = stream.ToArray();
                        }
                    }
                }
            }
            return staticImage;
        }
    }

    public ReadOnlyCollection<ElrivioDisplayableValidationResultItem> Items { get; }

    private RuleSetValidationResult RuleSetResult { get; }

    public ValidationResultDialog(RuleSetValidationResult result, IElrivioSession session) : base(session)
    {
        RuleSetResult = result;
        List<ElrivioDisplayableValidationResultItem> items = new();
        // Keeps only outcomes ranked above Valid in the enum, so valid and lower results never
        // appear in Items. Each wrapper uses this dialog's session.
        foreach (RuleSetValidationResultItem resultItem in RuleSetResult.Results)
        {
            if (resultItem.ValidationOutcome > ValidationOutcome.Valid)
            {
                var elrivioItem = new ElrivioDisplayableValidationResultItem(resultItem, this.Session);
                items.Add(elrivioItem);
            }
        }
        // Items is a read-only wrapper over the filtered list built here, fixed once the
        // constructor finishes.
        Items = items.AsReadOnly();
    }
}
