/*
 * Represents a stored document or web link as a persistent business object. Declarative rules
 * validate the Url on save and control which layout items are visible or editable. The detail-view
 * thumbnail is loaded once, either from document storage by content hash or from a default icon
 * chosen by file extension and type. Content reads are handed to DocumentManager with this
 * instance. A plain-text tooltip is built from the name plus either the link address or the date,
 * file type and size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using VELTETOR.Utils;
using VELTETOR.Utils.Formatters;

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.BusinessModelling.UI.ToolTip;
using VELTETOR.Enterprise.DMS;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;

namespace VELTETOR.Enterprise.BusinessModelling
{
    // The first rule checks only documents with IsLink true and requires a non-empty Url on save.
    // The second rule is skipped for a null or empty Url. Because IsValidUrl is false whenever
    // IsLink is false, the second rule also fails for a non-empty Url on a non-link document.
    [RuleCriteria("Document.Url-Adresa Url musí být u dokumentů typu Link zadána.",
                  DefaultContexts.Save,
                  criteria: "NOT IsNullOrEmpty(Url)",
                  TargetCriteria = "IsLink = True",
                  UsedProperties = nameof(Url),
                  Name = "Adresa Url musí být u dokumentů typu Link zadána.", 
                  CustomMessageTemplate = "Adresa Url musí být u dokumentů typu Link zadána.")]
    [RuleCriteria("Url_contains_invalid_characters",
                  DefaultContexts.Save,
                  criteria: "IsValidUrl=True",
                  UsedProperties = nameof(Url),
                  Name = "The URL address contains invalid characters",
                  CustomMessageTemplate = "The URL address contains invalid characters",
                  SkipNullOrEmptyValues = true)]
    [AppearanceRule("Document_SharedTab_Visibility",
                    DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.LayoutItem,
                    Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Show,
                    Criteria = $"{nameof(VisibilityMode)} != 2",
                    TargetItems = "SharedVisibility")]

    // Requirement: When the "IsLink" flag is false, the user must not be able to modify the
    // "Url" property.
    [AppearanceRule("AllowEdit_Url",
                    DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem,
                    TargetItems = nameof(Url),
                    Context = "Any",
                    Criteria = $"{nameof(IsLink)} = False",
                    Enabled = DevExpress.Utils.DefaultBoolean.False)]

    [DeferredDeletion(true)]
    public sealed partial class Document : ElrivioBaseObject, IDocumentProvider, IElrivioToolTipProvider
    {
        /// <summary>Lists characters that are a valid part of an URL address!</summary>
        public const string VALID_LINK_CHARACTERS = @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 -._~:\/?#[]@!$&'()*+,;=%";

        // The thumbnail cache is filled by LoadDetailViewThumbnail. thumbnailLoaded stops repeated
        // storage lookups. isSvgThumbnail becomes true only when the default icon is used.
        private byte[] _detailViewThumbnail;
        private bool isSvgThumbnail;
        private bool thumbnailLoaded;
        
        // Exists for the IsValidUrl=True rule criterion and is hidden in every view. It is false
        // for any non-link document, whatever its Url holds.
        [NonPersistent]
        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        public bool IsValidUrl => IsLink && ValidateLink(Url);

        [NonPersistent]
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ImageEditor(ListViewImageEditorMode = ImageEditorMode.PictureEdit,
                     DetailViewImageEditorMode = ImageEditorMode.PictureEdit)]
        public byte[] DetailViewThumbnail
        {
            // The first read triggers the one-time load; later reads return the cached bytes.
            get
            {
                if (!thumbnailLoaded)
                {
                    bool isSvg;
                    // The out value repeats the flag the load already wrote to isSvgThumbnail.
                    LoadDetailViewThumbnail(out isSvg);
                    isSvgThumbnail = isSvg;
                }
                return _detailViewThumbnail;
            }
            set
            {
                SetPropertyValue(nameof(DetailViewThumbnail), ref _detailViewThumbnail, value);
            }
        }

        /// <summary>Loads the content of the document thumbnail.</summary>
        public byte[] LoadDetailViewThumbnail(out bool isSvg)
        {
            // Runs its body once per instance. Later calls return the cached bytes and the flag
            // from the first load.
            if (!thumbnailLoaded)
            {
                byte[] thumbnail = null;
                // Storage is queried only when the document reports a thumbnail and has a
                // non-blank ContentHash to look it up by.
                if (HasThumbnail && !string.IsNullOrWhiteSpace(ContentHash))
                {
                    thumbnail = DocumentStorageRepository.GetStorage().GetThumbnail(ContentHash);
                }

                // A missing or zero-length thumbnail falls back to the default image for the
                // extension and file type, which is marked as SVG.
                if (thumbnail == null || thumbnail.Length == 0)
                {
                    string imageName = FileTypeHelper.GetDefaultImageName(FileExtension, FileType);
                    var iconInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo(imageName);
                    thumbnail = iconInfo.ImageBytes;
                    isSvgThumbnail = true;
                }

                _detailViewThumbnail = thumbnail;
                thumbnailLoaded = true;
            }
            isSvg = isSvgThumbnail;
            return _detailViewThumbnail;
        }

        // Only link documents derive their extension from the Url; other documents keep theirs. A
        // blank Url clears the extension.
        private void UpdateFileExtensionFromUrl()
        {
            if (IsLink)
            {
                if (string.IsNullOrWhiteSpace(Url))
                {
                    FileExtension = string.Empty;
                    return;
                }

                try
                {
                    FileExtension = Path.GetExtension(Url);
                }
                catch
                {
                    // ignored
                }
            }
        }

        #region IDocumentProvider
        // These IDocumentProvider members pass this document to DocumentManager, which performs
        // the read.
        public byte[] GetContent()
            => DocumentManager.GetContent(this);

        public Task<byte[]> GetContentAsync(CancellationToken cancellationToken = default)
            => DocumentManager.GetContentAsync(this, cancellationToken);

        // The default batch size is DocumentManager.BATCH_SIZE, 2 MiB.
        public IEnumerable<ReadOnlyMemory<byte>> GetContentBatch(int batchSize = DocumentManager.BATCH_SIZE)
            => DocumentManager.GetContentBatch(this, batchSize);

        public IAsyncEnumerable<ReadOnlyMemory<byte>> GetContentBatchAsync(
            int batchSize = DocumentManager.BATCH_SIZE,
            CancellationToken cancellationToken = default)
            => DocumentManager.GetContentBatchAsync(this, batchSize, cancellationToken);
        #endregion

        #region Static helpers
        // Builds the document in the XPO session wrapped by the given IElrivioSession.
        public static Document CreateInstance(IElrivioSession session)
        {
            return new Document(session.Session);
        }

        /// <summary>Validates whether the link only contains valid characters.</summary>
        public static bool ValidateLink(string targetLink)
        {
            // Takes the set difference between the link's characters and the allowed list, so the
            // result is true when nothing remains. For example, "a b" passes because space is
            // allowed, "a<b" fails because '<' is not listed, and an empty string passes.
            return !targetLink.ToCharArray()
                               .Except(VALID_LINK_CHARACTERS)
                               .Any();
        }
        #endregion
        #region IElrivioToolTipProvider
        // A null document yields an empty string. Each part after the name is placed on its own
        // line with '\n'.
        public static string GetFormattedTooltip(Document document)
        {
            if (document != null)
            {
                var sb = new StringBuilder();
                sb.Append(document.Name);
                // Links show only the name and, when the Url is set, the web-link line. They
                // return before the date, type and size lines.
                if (document.IsLink)
                {
                    if (!string.IsNullOrWhiteSpace(document.Url))
                    {
                        sb.Append('\n');
                        sb.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_DocumentManagementV2_Document_VELTETOR_ELRIVIO_DX_BusinessModelling_SuperToolTip_ISuperToolTipSupportedObject_GetFormatedSuperToolTip_Weblink,
                                        document.Url);
                    }

                    return sb.ToString();
                }

                sb.Append('\n');
                // Date and translated file type are always added for non-links. Size is added only
                // when positive and is formatted through FileSizeFormatProvider with the "fs"
                // format.
                sb.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_DocumentManagementV2_Document_GetFormattedTooltip_DateChanged,
                                document.DateUpdate.ToString());
                sb.Append('\n');
                sb.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_DocumentManagementV2_Document_GetFormattedTooltip_FileType,
                                XpoCache.FindTranslation(document.FileType));
                if (document.Size > 0)
                {
                    sb.Append('\n');
                    sb.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_DocumentManagementV2_Document_VELTETOR_ELRIVIO_DX_BusinessModelling_SuperToolTip_ISuperToolTipSupportedObject_GetFormatedSuperToolTip_Size,
                                    string.Format(new FileSizeFormatProvider(), "{0:fs}", document.Size));
                }
                return sb.ToString();

            }

            return "";
        }

        // Wraps the same text used by GetFormattedTooltip in a new ElrivioToolTip. The context
        // argument is not used.
        ElrivioToolTip IElrivioToolTipProvider.GetToolTip(ToolTipContext context)
        {
            var elrivioToolTip = new ElrivioToolTip();
            elrivioToolTip.Content.Text = GetFormattedTooltip(this);
            return elrivioToolTip;
        }
        #endregion

        #region IDocumentProvider
        // The document provides itself, so callers of IDocumentProvider get this instance back.
        Document IDocumentProvider.ProvidedDocument => this;
        #endregion
    }
}
