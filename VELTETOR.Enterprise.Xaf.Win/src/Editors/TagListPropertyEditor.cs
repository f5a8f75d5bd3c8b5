/*
 * Shows a TagCollection property in a WinForms XAF view as a token editor and writes the user's
 * token choices back into that collection. Setup must run first, because reading the value loads
 * the tag cache through the stored object space. When the control is created it is filled with the
 * cached tags for the object's tag group, and when the object's strategy allows new tags, with its
 * own tags that are missing from the cache; those missing tags get an outline. Edits arrive
 * through the edit-value and selection events, are merged into the live collection, and mark the
 * object modified only if its string form changed. In grid cells a plain text item shows the tags
 * as a comma-separated list.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using System;
using System.ComponentModel;
using System.Linq;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using DevExpress.Skins;
using System.Drawing;
using VELTETOR.Enterprise.BusinessModelling;
using DevExpress.ExpressApp.Model;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    /// <summary>
    /// The final true argument makes this the default editor for every TagCollection property.
    /// </summary>
    [PropertyEditor(typeof(TagCollection), "ELRIVIO TagListPropertyEditor", true)]
    public class TagListPropertyEditor
        : PropertyEditor
        , IComplexViewItem
        , IInplaceEditSupport
    {
        /// <summary>
        /// Only used to split string edit values when building the in-place display text.
        /// </summary>
        private const char separator = '|';

        public TagListPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
        {
        }

        private TokenEditor.ElrivioTokenEdit TokenEdit { get; set; }

        private Xpo.IElrivioObjectSpace ObjectSpace { get; set; }

        /// <summary>
        /// The last ReadOnly value handled in PropertiesChanged, so UpdateAllowEdit runs again only
        /// when ReadOnly really flips; null until the first change is seen.
        /// </summary>
        private bool? LastReadOnlyHandledState { get; set; }

        /// <summary>
        /// Tag texts from the property that are not in the cache; non-null only under
        /// CreateNewAndCombine, and being null turns off the outline drawing.
        /// </summary>
        private HashSet<string> OutOfCacheTokens { get; set; }

        private HashSet<string> CachedTokens { get; set; }

        /// <summary>
        /// Translated once through the current skin on first use, then reused.
        /// </summary>
        private Color? OutOfCacheBackColor { get; set; }

        #region general

        protected override object CreateControlCore()
        {
            TokenEdit = new TokenEditor.ElrivioTokenEdit();

            TokenEdit.EditValueChanged += TokenEdit_EditValueChanged;
            TokenEdit.Disposed += TokenEdit_Disposed;
            TokenEdit.PropertiesChanged += TokenEdit_PropertiesChanged;
            TokenEdit.CustomDrawTokenBackground += TokenEdit_CustomDrawTokenBackground;
            // Sets the initial ReadOnly state and remove buttons before the control is shown.
            UpdateAllowEdit();

            return TokenEdit;
        }

        /// <summary>
        /// Marks tokens, that are no longer in the cache, as prohibited.
        /// </summary>
        private void TokenEdit_CustomDrawTokenBackground(object sender, TokenEditCustomDrawTokenBackgroundEventArgs e)
        {
            // Matching on Description works because every token is created with the tag text as
            // both value and description.
            if (OutOfCacheTokens != null && e.Info.Token is not null && OutOfCacheTokens.Contains(e.Info.Token.Description))
            {
                if (OutOfCacheBackColor.HasValue == false)
                {
                    Skin skin = CommonSkins.GetSkin(TokenEdit.LookAndFeel);
                    OutOfCacheBackColor = skin.TranslateColor(Color.Red);
                }
                e.DefaultDraw();
                // The outline is drawn on top of the normal background, which DefaultDraw has to
                // paint first.
                e.Cache.DrawRectangle(new Pen(OutOfCacheBackColor.Value, width: 1), e.Bounds);
            }
        }

        protected override void OnCurrentObjectChanged()
        {
            base.OnCurrentObjectChanged();
            UpdateAllowEdit();
        }

        protected override void ReadValueCore()
        {
            // Cleared first so repeated reads (for example after a current-object change) do not
            // duplicate tokens.
            TokenEdit.Properties.Tokens.Clear();
            string currentValue = string.Empty;

            TagCollection currentPropertyValue = PropertyValue as TagCollection;
            if (currentPropertyValue != null)
            {
                VELTETOR.Enterprise.BusinessModelling.Tags.TagCache tagCache = VELTETOR.Enterprise.BusinessModelling.Tags.TagCache.GetCache(ObjectSpace.ElrivioUnitOfWork);

                ITaggingSupported currentObject = CurrentObject as ITaggingSupported;
                // Objects that do not support tagging fall back to CombineOnly, which leads to the
                // list-only edit mode below.
                TagCreationStrategy = currentObject != null ? TagService.Behaviour.GetTagCreationStrategy(currentObject) : TagCreationStrategy.CombineOnly;
                // The group key is trimmed and lowercased before the cache lookup; non-tagging
                // objects use the empty group.
                string groupOrSecondaryTag = currentObject != null ? VELTETOR.Utils.StringUtils.TrimToEmptyString(TagService.Behaviour.GetTagGroup(currentObject.TypeInfo)).ToLowerInvariant() : string.Empty;

                if (TagCreationStrategy == TagCreationStrategy.CreateNewAndCombine)
                {
                    // Manual mode lets users type tokens that are not in the list; TokenList
                    // limits them to the listed tokens.
                    TokenEdit.Properties.EditMode = TokenEditMode.Manual;
                    CachedTokens = new HashSet<string>(20);
                    OutOfCacheTokens = new HashSet<string>(20);
                }
                else
                {
                    TokenEdit.Properties.EditMode = TokenEditMode.TokenList;
                    CachedTokens = null;
                    OutOfCacheTokens = null;
                }

                // Add cached values
                foreach (string cachedTag in tagCache.GetTags(groupOrSecondaryTag))
                {
                    TokenEditToken token = new TokenEditToken(cachedTag, cachedTag);
                    TokenEdit.Properties.Tokens.Add(token);
                    CachedTokens?.Add(cachedTag);
                }

                if (OutOfCacheTokens != null)
                {
                    // Add the rest, if any
                    foreach (string currentTag in currentPropertyValue.Items)
                    {
                        // Example: cache {a, b} and property {b, c, c} give tokens a, b, c and
                        // OutOfCacheTokens {c}; the second c is skipped because Add returns false.
                        if (CachedTokens.Contains(currentTag) == false)
                        {
                            if (OutOfCacheTokens.Add(currentTag)) // Only add unique items
                            {
                                TokenEditToken token = new TokenEditToken(currentTag, currentTag);
                                TokenEdit.Properties.Tokens.Add(token);
                            }
                        }
                    }
                }

                currentValue = currentPropertyValue.ToBindingPropertyEditorValue();
            }

            // Set after the token list is built, so the stored tags can match existing tokens.
            TokenEdit.EditValue = currentValue;

            // Removing before adding keeps exactly one subscription no matter how often the value
            // is read.
            TokenEdit.SelectedItemsChanged -= TokenEdit_SelectedItemsChanged;
            TokenEdit.SelectedItemsChanged += TokenEdit_SelectedItemsChanged;
        }

        protected override object GetControlValueCore()
        {
            return TokenEdit?.EditValue;
        }

        private void TokenEdit_PropertiesChanged(object sender, EventArgs e)
        {
            // UpdateAllowEdit sets AllowEditChanging while it changes ReadOnly, so changes caused
            // by that call are not handled again here.
            if (TokenEdit != null && AllowEditChanging == false)
            {
                if (LastReadOnlyHandledState.HasValue == false
                    || LastReadOnlyHandledState.Value != TokenEdit.ReadOnly)
                {
                    LastReadOnlyHandledState = TokenEdit.ReadOnly;
                    UpdateAllowEdit();
                }
            }
        }

        #endregion general

        #region AllowEdit

        protected override void OnAllowEditChanged()
        {
            base.OnAllowEditChanged();
            UpdateAllowEdit();
        }

        #endregion AllowEdit

        protected override void OnControlCreated()
        {
            base.OnControlCreated();
            // Fills the new control at once; ReadValue runs with IsValueReading set, so the change
            // handlers ignore the events that filling raises.
            ReadValue();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (TokenEdit != null)
                {
                    TokenEdit.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region IInplaceEditSupport Members

        /// <summary>
        /// Grid and list cells use a plain text item rather than a token editor, with the display
        /// text built by the handler below.
        /// </summary>
        public RepositoryItem CreateRepositoryItem()
        {
            RepositoryItemTextEdit repositoryItem = new RepositoryItemTextEdit();
            repositoryItem.CustomDisplayText += RepositoryItem_CustomDisplayText;
            repositoryItem.Disposed += RepositoryItem_Disposed;
            return repositoryItem;
        }

        private void RepositoryItem_Disposed(object sender, EventArgs e)
        {
            // Both handlers are detached when the item is disposed.
            RepositoryItemTextEdit repositoryItem = (RepositoryItemTextEdit)sender;
            repositoryItem.CustomDisplayText -= RepositoryItem_CustomDisplayText;
            repositoryItem.Disposed -= RepositoryItem_Disposed;
        }

        private void RepositoryItem_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            TagCollection tagCollection = e.Value as TagCollection;
            if (tagCollection != null)
            {
                e.DisplayText = tagCollection.ToDisplayName();
            }
            else if (e.Value is string editValueString)
            {
                // Example: "a|b||c" is shown as "a, b, c"; the empty entry is dropped.
                e.DisplayText = string.Join(", ", editValueString.Split(separator, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        #endregion IInplaceEditSupport Members

        #region IComplexViewItem Members

        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            // ReadValueCore dereferences ObjectSpace, so this has to run before the first read.
            ObjectSpace = objectSpace.ToElrivioObjectSpace();
        }

        #endregion

        private bool AllowEditChanging { get; set; }
        private TagCreationStrategy TagCreationStrategy { get; set; }

        private void UpdateAllowEdit()
        {
            if (TokenEdit != null && TokenEdit.IsDisposed == false && AllowEditChanging == false)
            {
                try
                {
                    AllowEditChanging = true;
                    // With the "MemberIsNotReadOnly" key removed, editability rests on the
                    // remaining keys plus whether a current object exists; with no object the
                    // control becomes read-only.
                    AllowEdit.RemoveItem("MemberIsNotReadOnly");
                    AllowEdit["Has CurrentObject"] = (CurrentObject != null);

                    TokenEdit.ReadOnly = !AllowEdit;
                    // Remove buttons are hidden whenever the control is read-only, so tokens
                    // cannot be removed there.
                    TokenEdit.Properties.ShowRemoveTokenButtons = !TokenEdit.ReadOnly;
                }
                finally
                {
                    AllowEditChanging = false;
                }
            }
        }

        /// <summary>
        /// Resets, additions and deletions in the selection go through the edit-value handler;
        /// other change types are ignored.
        /// </summary>
        private void TokenEdit_SelectedItemsChanged(object sender, ListChangedEventArgs e)
        {
            if (!IsValueReading)
            {
                if (e.ListChangedType == ListChangedType.Reset
                    || e.ListChangedType == ListChangedType.ItemAdded
                    || e.ListChangedType == ListChangedType.ItemDeleted)
                {
                    // execute value change routine
                    TokenEdit_EditValueChanged(TokenEdit, new EventArgs());
                }
            }
        }

        private void TokenEdit_EditValueChanged(object sender, EventArgs e)
        {
            if (!IsValueReading && View.CurrentObject != null)
            {
                // Reads the collection straight from the current object, so the merge below
                // changes that live instance.
                TagCollection tagCollection = MemberInfo.GetValue(View.CurrentObject) as TagCollection;
                if (tagCollection != null
                    && TokenEdit != null
                    && TokenEdit.IsDisposed == false)
                {
                    // The string form before the merge is the baseline for finding a real change:
                    // if the editor holds "a|b" and the collection already has a and b, nothing is
                    // raised or marked dirty.
                    string tagsString = tagCollection.ToString();
                    tagCollection.MergeFromBindingPropertyEditorValue(TokenEdit.EditValue as string);
                    if (tagCollection.ToString() != tagsString)
                    {
                        OnControlValueChanged();

                        // make the object dirty
                        DetailView dView = View as DetailView;
                        if (dView != null && dView.CurrentObject != null)
                        {
                            // Only detail views mark the object as modified; other views only get
                            // the control-value notification.
                            ObjectSpace.SetModified(dView.CurrentObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches all five handlers, so a disposed control no longer calls into this editor.
        /// </summary>
        private void TokenEdit_Disposed(object sender, EventArgs e)
        {
            (sender as TokenEdit).EditValueChanged -= TokenEdit_EditValueChanged;
            (sender as TokenEdit).SelectedItemsChanged -= TokenEdit_SelectedItemsChanged;
            (sender as TokenEdit).Disposed -= TokenEdit_Disposed;
            (sender as TokenEdit).PropertiesChanged -= TokenEdit_PropertiesChanged;
            (sender as TokenEdit).CustomDrawTokenBackground -= TokenEdit_CustomDrawTokenBackground;
        }
    }
}
