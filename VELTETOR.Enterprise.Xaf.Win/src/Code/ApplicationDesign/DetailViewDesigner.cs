/*
 * Builds and maintains the application-model layout of a WinForms detail view for one business
 * class. The constructor reads the class once: it notes which optional tabs the class supports
 * (comments, documents, custom properties) and which collection members belong on an "Other
 * relations" tab. LayoutView is the full rebuild. It clears the layout and every view item,
 * creates a "Main" tabbed group with a "Tab_Main" page of up to three measured columns, adds the
 * optional tabs and the other-relations tab, and freezes the layout. The tab-updating methods work
 * on an existing "Main" tabbed group and throw a user exception when it is missing. Every caption
 * is written per model aspect by switching the current aspect for the write and switching back
 * afterwards.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.Layout;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using FlowDirection = DevExpress.ExpressApp.Layout.FlowDirection;

namespace VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;

public class DetailViewDesigner : XafViewDesigner
{
    #region Comments

    /// <summary>
    /// Also the member name UpdateCommentTab looks up, and one of the captions that
    /// SetTabImagesOfCurrentDetailView uses to recognise a comments tab.
    /// </summary>
    private const string COMMENTS = "Comments";

    private const string COMMENTS_CZ = "Komentáře";

    #endregion Comments

    #region Documents

    /// <summary>
    /// Used as the documents tab caption and to recognise an existing documents tab by caption; the
    /// Czech form is also compared against tab Ids in RemoveAttachmentTab.
    /// </summary>
    private const string DOCUMENTS = "Documents";

    private const string DOCUMENTS_CZ = "Dokumenty";

    /// <summary>
    /// Caption of the row group in the first column of the main page, written per aspect by
    /// GetRowGroupCaption.
    /// </summary>
    private const string GENERAL_TAB_NAME = "General";

    private const string GENERAL_TAB_NAME_CZ = "Obecné";

    #endregion Documents

    #region Constants

    /// <summary>
    /// Caption of the other-relations tab; FindOtherRelationsTab also matches it when the tab's Id
    /// does not match TAB_OTHER_RELATIONS_ID.
    /// </summary>
    private const string OTHER_RELATIONS_TAB_NAME = "Other relations";

    private const string OTHER_RELATIONS_TAB_NAME_CZ = "Další informace";

    private const string OTHERS_GROUP_NAME = "Other";

    private const string OTHERS_GROUP_NAME_CZ = "Ostatní";

    /// <summary>
    /// Caption for the row group of the third column and any later index; the Czech and English
    /// values are equal, so only the default aspect receives a caption.
    /// </summary>
    private const string REMNANTS_GROUP_NAME = "Info";

    private const string REMNANTS_GROUP_NAME_CZ = "Info";

    /// <summary>
    /// Dictionary key for the default aspect in every caption dictionary; SetCaptionForAllAspects
    /// appends it to the model's aspect names and passes it to SetCurrentAspect.
    /// </summary>
    private const string DEFAULT_LANGUAGE_ASPECT = "(Default language)";

    /// <summary>
    /// Fixed node Ids of the documents, comments and main-page tabs inside the "Main" tabbed group;
    /// the Find/Has/Update methods look tabs up by these Ids.
    /// </summary>
    private const string TAB_DOCUMENT_ID = "Tab_Documents";
    private const string TAB_COMMENT_ID = "Tab_Comments";
    private const string TAB_MAIN_ID = "Tab_Main";
    public const string TAB_OTHER_RELATIONS_ID = "Tab_OtherRelations";
    /// <summary>
    /// Captions for the how-to group built by AddHowToGroup; the English one is also the
    /// default-aspect caption.
    /// </summary>
    public const string HOW_TO_CAPTION_CS = "Tipy";
    public const string HOW_TO_CAPTION_EN = "Tips";

    #endregion Constants

    #region *Tab_CustomProperties*

    /// <summary>
    /// Node Id of the custom properties tab, which is positioned at index 100, directly after the
    /// main page.
    /// </summary>
    public const string TAB_CUSTOM_PROPERTIES_ID = "Tab_CustomProperties";

    private const string CUSTOM_PROPERTIES = "Custom Properties";

    private const string CUSTOM_PROPERTIES_CS = "Uživatelské vlastnosti";

    #endregion *Tab_CustomProperties*

    /// <summary>
    /// Image applied to the other-relations tab, both when the tab is created and when tab images
    /// are refreshed.
    /// </summary>
    public static string OtherRelationsTabImageName { get; set; } = "BO_Folder";

    /// <summary>
    /// When true, LayoutPageGroup adds a fixed-width empty item to every column it creates, so the
    /// column keeps its width.
    /// </summary>
    public static bool AddFixedColumnEmptySpace { get; set; } = true;

    /// <summary>
    /// Raised once per property editor while the main page is sorted. The sender is null, and a
    /// handler may replace args.Index to move an editor among the computed order values.
    /// </summary>
    public static event EventHandler<CustomizeModelPropertyIndexArgs>? CustomizePropertyIndex;

    /// <summary>
    /// Raised with a null sender after each layout item is configured in
    /// CreateDefaultLayoutViewItem, so handlers can adjust its sizing or captions last.
    /// </summary>
    public static event EventHandler<CustomizeModelPropertyLayoutItemArgs>? CustomizePropertyLayoutItem;

    /// <summary>
    /// Returns a new 520 x 1 size on every read; LayoutPageGroup uses it as both minimum and
    /// maximum size of each column's fixed empty item.
    /// </summary>
    public static Size FixedColumnEmptySpaceSize => new Size(520, 1);

    public IModelDetailView ModelDetailView { get; }

    public Type ObjectType { get; }

    public ElrivioTypeInfo TypeInfo { get; }

    protected ModelApplicationBase ModelApplicationBase { get; }

    /// <summary>
    /// Collection members shown on the other-relations tab, fixed at construction and sorted by
    /// name.
    /// </summary>
    public ElrivioMemberInfo[] DesignedCollectionMembers { get; }

    /// <summary>
    /// One for the main page, plus one each for the comment and document tabs when supported, plus
    /// one per designed collection; the custom properties tab is not counted. Example: comments
    /// supported, documents not, two collections gives 1 + 1 + 0 + 2 = 4.
    /// </summary>
    public int TabCount { get; }

    public bool IsDocumentTabSupported { get; }

    public bool IsCustomPropertiesTabSupported { get; }

    #region *Konstruct*

    public DetailViewDesigner(IModelDetailView modelDetailView)
    {
        // The designer only reads the model node given here; all later edits change that same
        // model node.
        ElrivioArgumentException.ThrowIfNull(modelDetailView, nameof(modelDetailView));

        this.ModelDetailView = modelDetailView;

        this.ObjectType = this.ModelDetailView.ModelClass.TypeInfo.Type;
        this.TypeInfo = XpoCache.FindTypeInfo(this.ObjectType);

        // The cast throws InvalidCastException when the model's application node is not a
        // ModelApplicationBase; aspect switching in the caption helpers depends on it.
        this.ModelApplicationBase = (ModelApplicationBase)modelDetailView.Application;

        this.IsCommentTabSupported = typeof(ICommentsSupported).IsAssignableFrom(this.ObjectType);
        this.IsCustomPropertiesTabSupported = typeof(ICustomPropertiesSupported).IsAssignableFrom(this.ObjectType);
        // The documents tab needs a member named like EmailMessage.XafDocumentLinks that is a list
        // of exactly DocumentLink; a subclass element type does not count.
        var documentLinksProp = this.TypeInfo.FindMember(nameof(EmailMessage.XafDocumentLinks), false);
        this.IsDocumentTabSupported = documentLinksProp is not null
            && documentLinksProp.IsList
            && documentLinksProp.ListElementTypeInfo.Type == typeof(DocumentLink);

        // Candidate collections are public lists visible in the detail view, excluding byte
        // arrays. Link collections whose element type implements IDocumentLink are kept only when
        // the element type is exactly DocumentLink.
        var listMembers = this.TypeInfo.GetMembers().Where(x => x.ListElementTypeInfo != null
            && x.IsList
            && x.IsPublic
            && x.IsVisible
            && x.IsVisibleInDetailView()
            && (!typeof(IDocumentLink).IsAssignableFrom(x.ListElementType) || x.ListElementType == typeof(DocumentLink))
            && x.MemberType != typeof(byte[])
        ).ToList();

        // Iterates a copy because the loop removes entries from listMembers. When a member's
        // many-to-many alias names a one-to-many collection, that named collection is dropped.
        // Example: member "Tags" whose alias names "TagLinks" removes "TagLinks", so only "Tags"
        // gets a tab.
        foreach (var member in listMembers.ToArray())
        {
            // Remove collection members for inverted properties
            if (member.ManyToManyAliasAttribute is not null
                && member.ManyToManyAliasAttribute.OneToManyCollectionName is not null)
            {
                var invertedMember = listMembers.FirstOrDefault(x => x.Name == member.ManyToManyAliasAttribute?.OneToManyCollectionName);

                if (invertedMember is not null)
                {
                    listMembers.Remove(invertedMember);
                }
            }
        }

        // Sorting by name fixes the order of the inner tabs that UpdateOtherRelationsTab creates.
        this.DesignedCollectionMembers = listMembers.OrderBy(x => x.Name).ToArray();

        this.TabCount = 1
            + this.GetBooleanCount(this.IsCommentTabSupported)
            + this.GetBooleanCount(this.IsDocumentTabSupported)
            + this.DesignedCollectionMembers.Length;
    }

    private int GetBooleanCount(bool value) => value ? 1 : 0;

    #endregion Konstruct

    #region *SetTabImages*

    /// <summary>
    /// <para><paramref name="throwExceptionIfMainGroupNotFound"/> - default true</para>
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool SetTabImagesOfCurrentDetailView(bool throwExceptionIfMainGroupNotFound = true)
    {
        // With the default true, a missing "Main" group throws through GetMainGroup; with false
        // the method returns false and changes nothing. Only direct child groups of "Main" are
        // visited, and each gets an image according to the first branch it matches.
        IModelTabbedGroup? mainGroup = throwExceptionIfMainGroupNotFound ? this.FindOrCreateMainTabbedGroup() : this.FindMainGroup();

        if (mainGroup is null)
        {
            return false;
        }

        // Resolved by Id or by caption, so a tab created under another Id but captioned "Other
        // relations" is still recognised.
        IModelLayoutGroup? otherRelationsTab = FindOtherRelationsTab(mainGroup) as IModelLayoutGroup;

        foreach (IModelLayoutGroup tabGroup in mainGroup.GetNodes<IModelLayoutGroup>())
        {
            string documentsGroupString = this.ObjectType.Name + "DocumentGroup";
            string commentsGroupString = this.ObjectType.Name + "CommentGroup";

            // The tab at index 0 is the main page and takes the detail view's class image; a null
            // Index does not match.
            if (tabGroup.Index == 0)
            {
                tabGroup.ImageName = XafTypesInfo.Instance.FindTypeInfo(this.ModelDetailView.ModelClass.TypeInfo.Type).GetImageName();
            }
            else if (tabGroup.Id == documentsGroupString || tabGroup.Caption == DOCUMENTS || tabGroup.Caption == DOCUMENTS_CZ)
            {
                tabGroup.ImageName = XafTypesInfo.Instance.FindTypeInfo(typeof(Document)).GetImageName();
            }
            else if (tabGroup.Id == commentsGroupString || tabGroup.Caption == COMMENTS || tabGroup.Caption == COMMENTS_CZ)
            {
                tabGroup.ImageName = XafTypesInfo.Instance.FindTypeInfo(typeof(Comment)).GetImageName();
            }
            else if (tabGroup.Id == TAB_CUSTOM_PROPERTIES_ID)
            {
                tabGroup.ImageName = XafTypesInfo.Instance.FindTypeInfo(typeof(CustomPropertySchema)).GetImageName();
            }
            else if (otherRelationsTab is not null && tabGroup.Id == otherRelationsTab.Id)
            {
                // The other-relations tab keeps the configured image. Its inner tabs, one per
                // collection, each get an image from their own contents. The continue skips the
                // final branch.
                otherRelationsTab.ImageName = OtherRelationsTabImageName;

                foreach (var innerTabbedGroup in tabGroup.GetNodes<IModelTabbedGroup>())
                {
                    foreach (var innerTabGroup in innerTabbedGroup.GetNodes<IModelLayoutGroup>())
                    {
                        this.SetImageForTab(innerTabGroup);
                    }
                }

                continue;
            }
            else
            {
                // Any other tab derives its image from the editors it contains.
                this.SetImageForTab(tabGroup);
            }
        }

        return true;
    }

    private void SetImageForTab(IModelLayoutGroup tabGroup)
    {
        // The image is always written to the original tab (outputGroup), even when it is found in
        // a nested group. Up to four levels are searched, each step descending into the first
        // child group.
        bool imageIsSet = false;
        int searchLayer = 0;
        IModelLayoutGroup outputGroup = tabGroup;

        while (!imageIsSet && searchLayer < 4)
        {
            foreach (IModelLayoutViewItem viewItem in tabGroup.GetNodes<IModelLayoutViewItem>())
            {
                // Layout items reference view items by Id, so the matching model item is looked up
                // in the detail view's Items.
                var modelItem = this.ModelDetailView.Items.FirstOrDefault(x => x.Id == viewItem.Id);
                if (modelItem is IModelMemberViewItem propertyEditor)
                {
                    // Priority: the image of the editor's nested list view, then the element type
                    // of an XPBaseCollection member, then the member's own type. The first editor
                    // that resolves a member type stops the search even if that type has no image.
                    if (propertyEditor.View is IModelListView itemView && !string.IsNullOrWhiteSpace(itemView.ImageName))
                    {
                        outputGroup.ImageName = itemView.ImageName;
                        imageIsSet = true;
                        break;
                    }
                    else if (propertyEditor.ModelMember is not null && propertyEditor.ModelMember.Type == typeof(XPBaseCollection) && propertyEditor.ModelMember.MemberInfo is not null && propertyEditor.ModelMember.MemberInfo.ListElementType != null)
                    {
                        outputGroup.ImageName = XafTypesInfo.Instance.FindTypeInfo(propertyEditor.ModelMember.MemberInfo.ListElementType).GetImageName();
                        imageIsSet = true;
                        break;
                    }
                    else if (propertyEditor.ModelMember is not null && propertyEditor.ModelMember.MemberInfo is not null && propertyEditor.ModelMember.MemberInfo.MemberType is not null)
                    {
                        outputGroup.ImageName = XafTypesInfo.Instance.FindTypeInfo(propertyEditor.ModelMember.MemberInfo.MemberType).GetImageName();
                        imageIsSet = true;
                        break;
                    }
                }
            }

            if (!imageIsSet)
            {
                // With no child group, tabGroup stays unchanged and the same items are scanned
                // again until searchLayer reaches 4.
                IModelLayoutGroup[] array = tabGroup.GetNodes<IModelLayoutGroup>().ToArray();
                if (array.Length != 0)
                {
                    tabGroup = array[0];
                }
                searchLayer++;
            }
        }
    }

    #endregion *SetTabImages*

    #region *RemoveAttachmentsTab*

    public override void RemoveAttachmentTab()
    {
        // Gathers every group whose parent is a tabbed group, at any depth, then removes those
        // whose Id is one of the known attachment tab Ids; the copy allows removal while
        // iterating.
        var rootGroups = this.ModelDetailView.Layout.GetNodes<IModelLayoutGroup>().ToList();
        var outputTabs = new List<IModelLayoutGroup>();
        if (rootGroups != null && rootGroups.Count > 0)
        {
            FindAllTabs(ref outputTabs, rootGroups);
        }
        foreach (var tab in outputTabs.ToArray())
        {
            if (tab.Id == "Attachments" ||
                    tab.Id == "AttachmentSet" ||
                    tab.Id == "Přílohy" ||
                    tab.Id == DOCUMENTS_CZ ||
                    tab.Id == "AttachmentsTab")
            {
                tab.Remove();
            }
        }
    }

    #endregion *RemoveAttachmentsTab*

    #region *FindAllTabs*

    private void FindAllTabs(ref List<IModelLayoutGroup> outputTabs, List<IModelLayoutGroup> nodes)
    {
        foreach (var node in nodes)
        {
            // Only groups directly under a tabbed group count as tabs; Contains keeps a group from
            // being listed twice when it is reached by both descent paths below.
            if (node.Parent is IModelTabbedGroup && !outputTabs.Contains(node))
            {
                outputTabs.Add(node);
            }

            // Descends into nested tabbed groups and nested plain groups, so tabs inside other
            // tabs are found too.
            foreach (var tabbedGroupNode in node.GetNodes<IModelTabbedGroup>())
            {
                var nestedNodes = tabbedGroupNode.GetNodes<IModelLayoutGroup>();
                if (nestedNodes != null)
                {
                    FindAllTabs(ref outputTabs, nestedNodes.ToList());
                }
            }

            var nestedNode = node.GetNodes<IModelLayoutGroup>();
            if (nestedNode != null)
            {
                FindAllTabs(ref outputTabs, nestedNode.ToList());
            }
        }
    }

    #endregion *FindAllTabs*

    #region RemoveHiddenItems

    public void RemoveHiddenItems()
    {
        // Runs only on a frozen layout, because with FreezeLayout off the layout is generated from
        // the items and removal would be meaningless; otherwise a message is shown and nothing
        // changes.
        if (!this.ModelDetailView.FreezeLayout)
        {
            XtraMessageBox.Show("Detail view is not Freezed.", "FreezeLayout is false");
            return;
        }

        Dictionary<string, bool> itemsIdContainsInLayout = new Dictionary<string, bool>();

        //Detail view items
        foreach (var item in this.ModelDetailView.Items)
        {
            // Every detail view item starts as unused; an item becomes used when any layout item
            // in any group has the same Id.
            itemsIdContainsInLayout[item.Id] = false;
        }

        //Detail view layout
        var rootGroups = this.ModelDetailView.Layout.GetNodes<IModelLayoutGroup>().ToList();
        //return an enumerable of all tab view groups nested in the layout
        var outputTabs = new List<IModelLayoutGroup>();

        if (rootGroups != null && rootGroups.Count > 0)
        {
            // FindAllGroups collects every group, not just tabs. Layout items placed directly
            // under the layout root are not scanned, so their items count as unused.
            FindAllGroups(ref outputTabs, rootGroups);
        }
        // For all in all layout groups
        foreach (var tab in outputTabs)
        {
            //For all nodes in layout group
            foreach (var viewItem in tab.GetNodes<IModelLayoutItem>())
            {
                // If dict containsKey this layout Id
                if (itemsIdContainsInLayout.ContainsKey(viewItem.Id))
                {
                    //Replace value for this key
                    itemsIdContainsInLayout[viewItem.Id] = true;
                }
            }
        }

        //Remove invisible
        int numberOfItemRemoved = 0;

        foreach (var entry in itemsIdContainsInLayout)
        {
            if (entry.Value == false)
            {
                // Removes every item carrying an unused Id; the copy allows removal while
                // iterating. The final message reports how many items were removed.
                foreach (var item in this.ModelDetailView.Items.ToArray())
                {
                    if (item.Id == entry.Key)
                    {
                        item.Remove();
                        numberOfItemRemoved++;
                    }
                }
            }
        }

        XtraMessageBox.Show("Total items removed: " + numberOfItemRemoved.ToString(), "Items removed");
    }

    private void FindAllGroups(ref List<IModelLayoutGroup> outputTabs, List<IModelLayoutGroup> nodes)
    {
        foreach (var node in nodes)
        {
            // Same traversal as FindAllTabs but collects every layout group regardless of its
            // parent; Contains keeps duplicates out.
            if (!outputTabs.Contains(node))
            {
                outputTabs.Add(node);
            }

            foreach (var tabbedGroupNode in node.GetNodes<IModelTabbedGroup>())
            {
                var nestedNodes = tabbedGroupNode.GetNodes<IModelLayoutGroup>();
                if (nestedNodes != null)
                {
                    FindAllGroups(ref outputTabs, nestedNodes.ToList());
                }
            }

            var nestedNode = node.GetNodes<IModelLayoutGroup>();
            if (nestedNode != null)
            {
                FindAllGroups(ref outputTabs, nestedNode.ToList());
            }
        }
    }

    private Dictionary<IModelPropertyEditor, IModelLayoutGroup> FindAllUsedPropetyEditors(IModelLayoutGroup modelLayoutGroup)
    {
        // Find all layout groups, find all viewItems (editors), found all member infos; return dictionary <IModelPropertyEditor, ModelLayoutGroup>

        var allGroups = new List<IModelLayoutGroup>();
        // Starts the traversal from the given group itself, so its own layout items are included.
        FindAllGroups(ref allGroups, new() { modelLayoutGroup });

        var pairs = new Dictionary<IModelPropertyEditor, IModelLayoutGroup>();

        foreach (var group in allGroups)
        {
            foreach (var layoutViewItem in group.GetNodes<IModelLayoutViewItem>())
            {
                if (layoutViewItem.ViewItem is IModelPropertyEditor propertyEditor)
                {
                    if (propertyEditor.ModelMember?.MemberInfo is not null)
                    {
                        // Keys are editor model nodes. If one editor is placed in several groups,
                        // the group visited last wins. Editors whose member cannot be resolved are
                        // skipped.
                        pairs[propertyEditor] = group;
                    }
                }
            }
        }

        return pairs;
    }

    #endregion RemoveHiddenItems

    #region *FindOther...Tab*

    private IModelLayoutGroup FindOtherCommentsTab(IModelTabbedGroup parent)
    {
        // Returns the first direct child group whose Id is "<ClassName>CommentGroup" or whose
        // caption is the English "Comments", or null; the loop applies the same test as the Where
        // clause.
        string documentsGroupString = this.ObjectType.Name + "CommentGroup";
        string caption = COMMENTS;

        var groups = parent.GetNodes<IModelLayoutGroup>()
                            .Where(x => x.Id == documentsGroupString || x.Caption == caption);

        IModelLayoutGroup commentsTab = null;

        foreach (var group in groups)
        {
            if (group.Id == documentsGroupString || group.Caption == caption)
            {
                commentsTab = group;
                break;
            }
        }

        return commentsTab;
    }

    private IModelLayoutGroup FindOtherDocumentsTab(IModelTabbedGroup parent)
    {
        // Same lookup as FindOtherCommentsTab, using "<ClassName>DocumentGroup" and the English
        // "Documents" caption.
        string documentsGroupString = this.ObjectType.Name + "DocumentGroup";
        string caption = DOCUMENTS;

        var groups = parent.GetNodes<IModelLayoutGroup>()
                            .Where(x => x.Id == documentsGroupString || x.Caption == caption);

        IModelLayoutGroup documentsTab = null;

        foreach (var group in groups)
        {
            if (group.Id == documentsGroupString || group.Caption == caption)
            {
                documentsTab = group;
                break;
            }
        }

        return documentsTab;
    }

    #endregion *FindOther...Tab*

    #region *Layout*

    // nové Layoutování
    public bool IsCommentTabSupported { get; }

    private void SetCaptionForAllAspects(IModelLayoutElementWithCaption node, Dictionary<string, string> translations)
    {
        // The default-aspect entry is mandatory because it becomes the fallback caption; without
        // it an ArgumentException is thrown.
        if (!translations.TryGetValue(DEFAULT_LANGUAGE_ASPECT, out var defaultLanguageTranslation))
        {
            throw new ArgumentException("Zadaný slovník podel kterého mají být nastaveny Captions na nodu " + node + " neobsahuje zadání pro výchozí jazyk.");
        }

        this.SetCaptionForAllAspects(node, translations, defaultLanguageTranslation);
    }

    private void SetCaptionForAllAspects(
        IModelLayoutElementWithCaption node,
        Dictionary<string, string> translations,
        string defaultCaption)
    {
        // Writes a caption into each aspect that both appears in the dictionary and exists in the
        // model or is the default aspect. Keys such as "cs-CZ" are ignored when the model has no
        // such aspect. The current aspect is restored at the end.
        var modelApp = this.ModelApplicationBase;

        var currentAspect = modelApp.GetCurrentAspectName();
        var availabilityCheckingList = new List<string>(modelApp.GetAspectNames());
        availabilityCheckingList.Add(DEFAULT_LANGUAGE_ASPECT);

        // The caller's dictionary is modified here when it lacks a default entry.
        if (!translations.ContainsKey(DEFAULT_LANGUAGE_ASPECT))
        {
            translations[DEFAULT_LANGUAGE_ASPECT] = defaultCaption;
        }

        foreach (var translation in translations)
        {
            if (availabilityCheckingList.Contains(translation.Key))
            {
                modelApp.SetCurrentAspect(translation.Key);

                // Aspects whose translation equals the default are not written, so they inherit
                // the default caption. Example: {cs: "Komentáře", en: "Comments", default:
                // "Comments"} writes "Komentáře" to cs, skips en, and writes "Comments" to the
                // default aspect.
                if (translation.Value != defaultCaption) // ! not! default
                {
                    node.Caption = translation.Value;
                }

                if (translation.Key == DEFAULT_LANGUAGE_ASPECT)
                {
                    node.Caption = defaultCaption;
                }
            }
        }

        modelApp.SetCurrentAspect(currentAspect);
    }

    private void SetCaptionForAllAspects(IModelLayoutElementWithCaption node, IMemberInfo member)
    {
        var modelApp = this.ModelApplicationBase;

        var currentAspect = modelApp.GetCurrentAspectName();

        var availabilityCheckingList = new List<string>(modelApp.GetAspectNames());
        availabilityCheckingList.Add(DEFAULT_LANGUAGE_ASPECT);

        // GetMemberCaption is evaluated while each aspect is current, so each aspect receives the
        // member caption resolved in that aspect.
        foreach (var aspect in availabilityCheckingList)
        {
            modelApp.SetCurrentAspect(aspect);
            node.Caption = CaptionHelper.GetMemberCaption(member);
        }

        modelApp.SetCurrentAspect(currentAspect);
    }

    private void SetCaptionForAllAspects(IModelLayoutElementWithCaption node, ElrivioTypeInfo typeInfo)
    {
        var modelApp = this.ModelApplicationBase;
        var currentAspect = modelApp.GetCurrentAspectName();

        var availabilityCheckingList = new List<string>(modelApp.GetAspectNames());
        availabilityCheckingList.Add(DEFAULT_LANGUAGE_ASPECT);

        // Same pattern for the class caption; the Contains test is always true because the loop
        // runs over that same list.
        foreach (var otherAspect in availabilityCheckingList)
        {
            if (availabilityCheckingList.Contains(otherAspect))
            {
                modelApp.SetCurrentAspect(otherAspect);

                node.Caption = CaptionHelper.GetClassCaption(typeInfo.FullName);
            }
        }

        modelApp.SetCurrentAspect(currentAspect);
    }

    public override void LayoutView()
    {
        // Clears the whole layout and all view items first, so any earlier customisation of this
        // detail view is discarded.
        IModelTabbedGroup mainGroup = this.RecreateCreateMainTabbedGroup();

        IModelLayoutGroup pageGroup = this.CreatePageGroup(mainGroup);

        this.LayoutPageGroup(pageGroup);

        // The optional tabs get fixed indexes: main page 0, custom properties 100, other relations
        // 1000 unless an existing index is kept, comments 10000, documents 10100. The order of
        // these calls therefore does not affect tab order.
        if (this.IsCustomPropertiesTabSupported)
        {
            this.UpdateCustomPropertiesTab();
        }

        if (this.IsCommentTabSupported)
        {
            this.UpdateCommentTab();
        }

        if (this.IsDocumentTabSupported)
        {
            this.UpdateDocumentTab();
        }

        this.UpdateOtherRelationsTab();

        // Freezing keeps the generated layout as stored in the model rather than letting it be
        // regenerated from the items.
        this.ModelDetailView.FreezeLayout = true;
    }

    #endregion *Layout*

    #region *UnlockNestedListViews*

    public int UnlockNestedListViews()
    {
        // Returns the number of nested list views whose LockLayout was set to false; views that
        // implement IModelLayoutLocking are counted whether or not they were locked before.
        int changedCount = 0;

        foreach (IModelPropertyEditor modelPropertyEditor in this.ModelDetailView.Items.OfType<IModelPropertyEditor>().Where(x =>
        {
            var v = x.View as IModelListView;

            // Only list views of classes outside the VELTETOR.Enterprise namespace are unlocked.
            // The count includes views that were already unlocked.
            return v is not null
                && v.ModelClass is not null
                && v.ModelClass.TypeInfo is not null
                && !v.ModelClass.TypeInfo.Name.StartsWith("VELTETOR.Enterprise");

        }).ToArray())
        {
            // Repeats the cast from the filter; LockLayout is changed only on views that implement
            // IModelLayoutLocking.
            var viewModel = modelPropertyEditor.View as IModelListView;

            if (viewModel is not null)
            {
                var designerOptions = viewModel as IModelLayoutLocking;

                if (designerOptions is not null)
                {
                    designerOptions.LockLayout = false;
                    changedCount++;
                }

            }

        }

        return changedCount;
    }

    #endregion *UnlockNestedListViews*

    #region *Layout*

    private IModelLayoutGroup CreatePageGroup(IModelTabbedGroup owner)
    {
        // The main page is the first tab (index 0) and lays its columns out horizontally; its
        // caption is the class caption in every aspect.
        IModelLayoutGroup output = owner.AddNode<IModelLayoutGroup>(TAB_MAIN_ID);
        output.ImageName = this.TypeInfo.GetImageName();
        output.Index = 0;
        output.CaptionHorizontalAlignment = HorzAlignment.Near;
        output.CaptionLocation = DevExpress.Persistent.Base.Locations.Left;
        output.CaptionVerticalAlignment = VertAlignment.Center;
        output.CaptionWordWrap = WordWrap.NoWrap;
        output.HorizontalAlign = StaticHorizontalAlign.NotSet;
        output.VerticalAlign = StaticVerticalAlign.NotSet;
        output.Direction = FlowDirection.Horizontal;
        output.IsCollapsibleGroup = false;
        output.ShowCaption = true;

        this.SetCaptionForAllAspects(output, this.TypeInfo);

        return output;
    }

    private static int GetOrderIndexForPropertyEditor((IModelPropertyEditor, ElrivioMemberInfo) item)
    {
        // Computes the built-in order value, then lets CustomizePropertyIndex handlers replace it;
        // without handlers the built-in value is used.
        int orderIndex = GetOrderIndexForMemberInfo(item.Item2, item.Item1);

        if (CustomizePropertyIndex is not null)
        {
            var args = new CustomizeModelPropertyIndexArgs(item.Item2, item.Item1);
            args.Index = orderIndex;
            CustomizePropertyIndex(null, args);
            orderIndex = args.Index;
        }

        return orderIndex;
    }

    public static int GetOrderIndexForMemberInfo(ElrivioMemberInfo memberInfo, IModelPropertyEditor? propertyEditor)
    {
        // Lower values sort first. The order is HasComments 10, HasDocuments 15, Name 50,
        // single-line strings 60, object references 70, non-persistent objects 80, bool 90, enums
        // 100, DateTime 110, other types 150, path members 900, multi-line strings 999,
        // Description 1000, XpoJsonObject 100000.
        if (memberInfo.IsPathMember)
        {
            return 900;
        }

        // Member names are checked before types, so Description sorts at 1000 even when it is a
        // multi-line string.
        switch (memberInfo.Name)
        {
            case nameof(ICommentsSupported.HasComments):
                return 10;

            case nameof(IDocumentsSupported.HasDocuments):
                return 15;

            case nameof(INamedObject.Name):
                return 50;

            case nameof(IElrivioApplicationObject.Description):
                return 1000;
        }

        var type = memberInfo.MemberType.GetUnderlyingType();

        if (type == typeof(string))
        {
            if (propertyEditor?.PropertyEditorType is not null
                && typeof(PopupCriteriaPropertyEditor).IsAssignableFrom(propertyEditor.PropertyEditorType))
            {
                return 60;
            }

            // A string sorts with the single-line group when no editor is given or its RowCount is
            // 1 or less; a popup criteria editor counts as single-line regardless of RowCount.
            // Example: RowCount 3 gives 999.
            return propertyEditor is null || propertyEditor.RowCount <= 1 ? 60 : 999;
        }
        else if (type == typeof(XpoJsonObject))
        {
            return 100000;
        }
        else if (typeof(ElrivioBaseObject).IsAssignableFrom(type))
        {
            return 70;
        }
        else if (typeof(BaseNonPersistentClass).IsAssignableFrom(type))
        {
            return 80;
        }
        else if (type == typeof(bool))
        {
            return 90;
        }
        else if (type?.IsEnum ?? false) // enum
        {
            return 100;
        }
        else if (type == typeof(DateTime))
        {
            return 110;
        }
        else
        {
            return 150;
        }
    }

    private IEnumerable<(IModelPropertyEditor, ElrivioMemberInfo)> CreateAllPropertyEditorsForCurrentDetailView()
    {
        // Lazy: each enumeration calls FindOrCreateModelPropertyEditor, which may add items, so it
        // is enumerated once.
        return this.TypeInfo.GetVisibleMembersInDetailView().Select(memberInfo => FindOrCreateModelPropertyEditor(memberInfo, this.ModelDetailView));
    }

    private IModelWinLayoutGroup CreateColumnGroup(IModelLayoutGroup owner, int index)
    {
        // Columns are named Column_0 to Column_2 and each starts at one third of the page width.
        // The cast to the Win interface is needed for TextAlignMode.
        var nativeGroup = owner.AddNode<IModelLayoutGroup>($"Column_{index}");
        var columnGroup = (IModelWinLayoutGroup)nativeGroup;

        nativeGroup.Index = index;
        nativeGroup.RelativeSize = 100f / 3;
        nativeGroup.ShowCaption = false;
        nativeGroup.CaptionHorizontalAlignment = HorzAlignment.Near;
        nativeGroup.CaptionLocation = DevExpress.Persistent.Base.Locations.Left;
        nativeGroup.CaptionVerticalAlignment = VertAlignment.Center;
        nativeGroup.CaptionWordWrap = WordWrap.NoWrap;
        nativeGroup.HorizontalAlign = StaticHorizontalAlign.NotSet;
        nativeGroup.VerticalAlign = StaticVerticalAlign.NotSet;
        nativeGroup.Direction = FlowDirection.Vertical;
        nativeGroup.IsCollapsibleGroup = false;
        nativeGroup.ShowCaption = false;
        columnGroup.TextAlignMode = TextAlignModeGroup.UseParentOptions;

        return columnGroup;
    }

    private IModelWinLayoutGroup CreateRowGroup(IModelWinLayoutGroup owner, int index)
    {
        // Each column holds one row group with a fixed Id and a per-aspect caption: "General",
        // "Other", then "Info". Index 0 keeps it ahead of the column's fixed empty item at 10000.
        var groupId = GetRowGroupId(index);
        var nativeGroup = owner.AddNode<IModelLayoutGroup>(groupId);
        nativeGroup.Index = 0;
        var rowGroup = (IModelWinLayoutGroup)nativeGroup;

        rowGroup.TextAlignMode = TextAlignModeGroup.AlignLocal;
        rowGroup.ShowCaption = true;

        var caption = GetRowGroupCaption(index);
        this.SetCaptionForAllAspects(nativeGroup, caption);

        return rowGroup;
    }

    private void LayoutPageGroup(IModelLayoutGroup pageGroup)
    {
        var propertyEditorQueue = new Queue<(IModelPropertyEditor, ElrivioMemberInfo)>();
        // Editors are queued in order-value order, ties broken by member name, and columns are
        // filled from the front of the queue.
        foreach (var editorAndMember in this.CreateAllPropertyEditorsForCurrentDetailView().OrderBy(GetOrderIndexForPropertyEditor).ThenBy(x => x.Item2.Name))
        {
            propertyEditorQueue.Enqueue(editorAndMember);
        }

        var separatorCount = 0;
        // Column 0 and its row group are always created, even with no editors. Later columns are
        // created only while editors remain.
        for (var columnIndex = 0; columnIndex < 3; columnIndex++)
        {
            var columnGroup = this.CreateColumnGroup(pageGroup, columnIndex);
            var rowGroup = this.CreateRowGroup(columnGroup, columnIndex);

            if (propertyEditorQueue.Count > 0)
            {
                // 'fill' represent how much free space is left in the current column
                var columnTotalFreeSpaceToFill = 100;
                // Fill is counted against a budget of 100 per column, using GetFillValue per
                // editor plus 1 per separator. Example: with only single-line editors (6 each) and
                // no separators, the 17th editor raises the fill from 96 to 102 and closes the
                // column.
                var columnFillValue = 0;
                var nodeIndex = 0;
                while (columnFillValue < columnTotalFreeSpaceToFill && propertyEditorQueue.Count > 0)
                {
                    var editorAndMember = propertyEditorQueue.Dequeue();
                    var memberInfo = editorAndMember.Item2;

                    bool createSeparator = false;

                    // Editors and separators share one index sequence stepping by 10, so
                    // separators sit between the editors they divide.
                    CreateDefaultLayoutViewItem(memberInfo, rowGroup, this.ModelDetailView).Index = nodeIndex;
                    nodeIndex += 10;

                    // first two columns only
                    if (columnIndex < 2)
                    {
                        // The third column is not measured, so only its separators add fill. It
                        // takes the remaining editors unless separators alone reach 100.
                        var fillness = this.GetFillValue(editorAndMember.Item1, editorAndMember.Item2);
                        columnFillValue += fillness;
                    }

                    // after inserting first item, fill value is +, we need try insert separator
                    if (propertyEditorQueue.Count > 0 && columnFillValue < columnTotalFreeSpaceToFill)
                    {
                        // A separator is considered only when another editor follows and the
                        // column still has room.
                        var currentMemberUnderlyingType = memberInfo.MemberType.GetUnderlyingType();
                        var nextMemberInfo = propertyEditorQueue.Peek().Item2;
                        var nextMemberUnderlyingType = nextMemberInfo.UnderlyingMemberType;

                        // A separator goes between path and non-path members, before the first
                        // reference-typed member after a non-reference one, and before a string,
                        // bool or DateTime following a member of another type.
                        if (!memberInfo.IsPathMember && nextMemberInfo.IsPathMember)
                        {
                            createSeparator = true;
                        }
                        else if (memberInfo.IsPathMember && !nextMemberInfo.IsPathMember)
                        {
                            createSeparator = true;
                        }
                        else
                        {
                            if ((typeof(ElrivioBaseObject).IsAssignableFrom(nextMemberUnderlyingType)
                                || typeof(BaseNonPersistentClass).IsAssignableFrom(nextMemberUnderlyingType))
                                && !(
                                    typeof(ElrivioBaseObject).IsAssignableFrom(currentMemberUnderlyingType)
                                    || typeof(BaseNonPersistentClass).IsAssignableFrom(currentMemberUnderlyingType)))
                            {
                                createSeparator = true;
                            }
                            else if (currentMemberUnderlyingType != nextMemberUnderlyingType)
                            {
                                if (nextMemberUnderlyingType == typeof(string) ||
                                    nextMemberUnderlyingType == typeof(bool) ||
                                    nextMemberUnderlyingType == typeof(DateTime))
                                {
                                    createSeparator = true;
                                }
                            }
                        }

                        if (createSeparator)
                        {
                            var newSeparator = rowGroup.AddNode<IModelSeparator>();
                            newSeparator.Index = nodeIndex;
                            nodeIndex += 10;
                            // Separator Ids are numbered across all columns, so they stay unique
                            // within the page.
                            newSeparator.Id = $"Separator_{separatorCount++}";
                            columnFillValue += 1;
                        }
                    }
                }
            }

            if (AddFixedColumnEmptySpace)
            {
                // Index 10000 places the fixed empty item after the row group; equal minimum and
                // maximum sizes hold the column at a fixed width.
                var emptySpace = columnGroup.AddNode<IModelLayoutViewItem>($"Row_FixedEmptySpace_Column_{columnIndex}");
                emptySpace.Index = 10000;
                emptySpace.SizeConstraintsType = XafSizeConstraintsType.Custom;
                emptySpace.MinSize = FixedColumnEmptySpaceSize;
                emptySpace.MaxSize = FixedColumnEmptySpaceSize;
            }

            // exit early because there is no more property editors
            if (propertyEditorQueue.Count == 0)
            {
                // Stops creating columns once all editors are placed; a view with few editors gets
                // only Column_0.
                break;
            }
        }

        // The last column holds a zero-size empty item and is not given a fixed size;
        // UpdateDetailViewColumnLayout expects this Column_Last Id.
        var lastColumn = pageGroup.AddNode<IModelLayoutGroup>("Column_Last");
        var emptySpaceForRelative = lastColumn.AddNode<IModelLayoutViewItem>("Row_RelativeEmptySpace_Column_Last");
        emptySpaceForRelative.Index = 0;
        emptySpaceForRelative.SizeConstraintsType = XafSizeConstraintsType.Custom;
        emptySpaceForRelative.MinSize = new Size(0, 0);
        emptySpaceForRelative.MaxSize = new Size(0, 0);
    }

    private static Dictionary<string, string> GetRowGroupCaption(int index)
    {
        var dictionary = new Dictionary<string, string>();

        if (index == 0)
        {
            dictionary["cs"] = GENERAL_TAB_NAME_CZ;
            dictionary["en"] = GENERAL_TAB_NAME;
            dictionary[DEFAULT_LANGUAGE_ASPECT] = GENERAL_TAB_NAME;
        }
        else if (index == 1)
        {
            dictionary["cs"] = OTHERS_GROUP_NAME_CZ;
            dictionary["en"] = OTHERS_GROUP_NAME;
            dictionary[DEFAULT_LANGUAGE_ASPECT] = OTHERS_GROUP_NAME;
        }
        else
        {
            // It is no need to translate reminders
            dictionary["cs"] = REMNANTS_GROUP_NAME_CZ;
            dictionary["en"] = REMNANTS_GROUP_NAME;
            dictionary[DEFAULT_LANGUAGE_ASPECT] = REMNANTS_GROUP_NAME;
        }

        return dictionary;
    }

    private static string GetRowGroupId(int index)
    {
        return index switch
        {
            0 => "Row_GeneralGroup",
            1 => "Row_OthersGroup",
            _ => "Row_RemnantsGroup",
        };
    }

    /// <summary>
    /// Returns the share of the 100-unit column budget used by an editor: images 30, bool
    /// checkboxes 4, bool editors with true/false images 6, single-line or popup criteria editors
    /// 6, other editors 6 per row. Example: RowCount 4 gives 24.
    /// </summary>
    private int GetFillValue(IModelPropertyEditor propertyEditor, ElrivioMemberInfo memberInfo)
    {
        var isImage = memberInfo.IsImage();

        if (isImage) { return 30; }

        if (memberInfo.UnderlyingMemberType == typeof(bool))
        {
            // A bool with no true or false image renders as a plain checkbox and gets the smaller
            // share.
            var isCheckboxEditor = (string.IsNullOrWhiteSpace(propertyEditor.ModelMember.ImageForFalse)
                && string.IsNullOrWhiteSpace(propertyEditor.ModelMember.ImageForTrue));

            if (isCheckboxEditor)
            {
                return 4;
            }

            return 6;
        }

        if (propertyEditor.RowCount <= 1 || typeof(PopupCriteriaPropertyEditor).IsAssignableFrom(propertyEditor.PropertyEditorType))
        {
            return 6;
        }

        return propertyEditor.RowCount * 6;
    }

    #endregion

    #region *Comment*

    public bool HasCommentTab()
    {
        // Only a node with the Tab_Comments Id under "Main" counts; a comments tab under another
        // Id is not detected here.
        var mainGroup = this.FindMainGroup();

        return mainGroup is not null && FindCommentTab(mainGroup) is not null;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static IModelNode? FindCommentTab(IModelTabbedGroup owner)
    {
        return owner.GetNode(TAB_COMMENT_ID);
    }

    public bool UpdateCommentTab()
    {
        // The check passes when the tab already exists even if the type does not support comments.
        // In that case, provided the type has a "Comments" member, the existing tab is removed and
        // false is returned.
        if (!this.HasCommentTab() && !this.IsCommentTabSupported)
        {
            throw ResponsibleActorException.User($"Type '{this.ObjectType}' does not implement the ICommentsSupported interface!");
        }

        var commentsMemberInfo = this.TypeInfo.FindMember(COMMENTS, false);

        if (commentsMemberInfo is null)
        {
            throw ResponsibleActorException.User($"Type '{this.ObjectType}' does not have the 'Comments' member!");
        }

        var mainGroup = this.GetMainGroup();

        var commentLayoutGroup = this.UpdateCommentTabGroup(mainGroup);

        if (commentLayoutGroup is not null)
        {
            // The comments collection fills the tab without its own caption, since the tab caption
            // already names it.
            var item = commentsMemberInfo.CreateDefaultLayoutViewItem(commentLayoutGroup);
            item.ShowCaption = false;
            item.CaptionLocation = DevExpress.Persistent.Base.Locations.Top;
            return true;
        }

        return false;
    }

    private IModelLayoutGroup? UpdateCommentTabGroup(IModelTabbedGroup owner)
    {
        // Remove existing
        owner.GetNode(TAB_COMMENT_ID)?.Remove();

        // The tab is always removed and recreated, so repeated calls do not add duplicates. The
        // documents tab is pinned to 10100 so it stays after comments at 10000.
        if (this.IsCommentTabSupported)
        {
            var output = owner.AddNode<IModelLayoutGroup>(TAB_COMMENT_ID);

            var captionDict = new Dictionary<string, string>();
            captionDict["cs"] = COMMENTS_CZ;
            captionDict["en"] = COMMENTS;
            captionDict[DEFAULT_LANGUAGE_ASPECT] = COMMENTS;

            this.SetCaptionForAllAspects(output, captionDict);

            output.ImageName = XafTypesInfo.Instance.FindTypeInfo(typeof(Comment)).GetImageName();

            var docTab = owner.GetNode(TAB_DOCUMENT_ID);

            if (docTab is not null)
            {
                if (docTab.Index != 10100)
                {
                    docTab.Index = 10100;
                }
            }

            output.Index = 10000;

            return output;
        }

        return null;
    }

    #endregion *Comment*

    #region *Document*

    public bool HasDocumentTab()
    {
        var mainGroup = this.FindMainGroup();

        return mainGroup is not null && FindDocumentTabGroup(mainGroup) is not null;
    }

    public bool UpdateDocumentTab()
    {
        // Same rules as UpdateCommentTab: an existing tab on an unsupported type is removed and
        // false is returned, provided the XafDocumentLinks member exists.
        if (!this.HasDocumentTab() && !this.IsDocumentTabSupported)
        {
            throw ResponsibleActorException.User($"Type '{this.ObjectType}' does not have XafDocumentLinks collection of type XPCollection<DocumentLink>!");
        }

        var linksMemberInfo = this.TypeInfo.FindMember(nameof(EmailMessage.XafDocumentLinks), false);

        if (linksMemberInfo is null)
        {
            throw ResponsibleActorException.User($"Type '{this.ObjectType}' does not have the 'XafDocumentLinks' member!");
        }

        var mainGroup = this.GetMainGroup();

        var documentLayoutGroup = this.UpdateDocumentTabGroup(mainGroup);

        if (documentLayoutGroup is not null)
        {
            var item = linksMemberInfo.CreateDefaultLayoutViewItem(documentLayoutGroup);
            item.ShowCaption = false;
            item.CaptionLocation = DevExpress.Persistent.Base.Locations.Top;
            return true;
        }

        return false;
    }

    public override void AddDocumentTab()
    {
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static IModelNode? FindDocumentTabGroup(IModelTabbedGroup owner)
    {
        return owner.GetNode(TAB_DOCUMENT_ID);
    }

    private IModelLayoutGroup? UpdateDocumentTabGroup(IModelTabbedGroup owner)
    {
        // Remove existing
        owner.GetNode(TAB_DOCUMENT_ID)?.Remove();

        // Add new
        if (this.IsDocumentTabSupported)
        {
            // Recreated at index 10100 after any comments tab, which is pinned back to 10000.
            var output = owner.AddNode<IModelLayoutGroup>(TAB_DOCUMENT_ID);

            var captionDict = new Dictionary<string, string>();
            captionDict["cs"] = DOCUMENTS_CZ;
            captionDict["en"] = DOCUMENTS;
            captionDict[DEFAULT_LANGUAGE_ASPECT] = DOCUMENTS;

            this.SetCaptionForAllAspects(output, captionDict);

            var commentTab = owner.GetNode(TAB_COMMENT_ID);

            if (commentTab is not null)
            {
                if (commentTab.Index != 10000)
                {
                    commentTab.Index = 10000;
                }
            }

            output.ImageName = XafTypesInfo.Instance.FindTypeInfo(typeof(Document)).GetImageName();
            output.Direction = FlowDirection.Horizontal;
            output.Index = 10100;

            return output;
        }

        return null;
    }

    #endregion

    #region *CustomProperties*

    public bool HasCustomPropertiesTab()
    {
        var mainGroup = this.FindMainGroup();

        return mainGroup is not null && FindCustomPropertiesTabGroup(mainGroup) is not null;
    }

    public bool UpdateCustomPropertiesTab()
    {
        // Same rules as UpdateCommentTab, keyed on the CustomPropertiesJson member.
        if (!this.HasCustomPropertiesTab() && !this.IsCustomPropertiesTabSupported)
        {
            throw ResponsibleActorException.User($"Type '{this.ObjectType}' does not implement the ICustomPropertiesSupported interface!");
        }

        var customPropertiesMemberInfo = this.TypeInfo.FindMember(nameof(IElrivioCustomAttributes.CustomPropertiesJson), false);

        if (customPropertiesMemberInfo is null)
        {
            throw ResponsibleActorException.User($"Type '{this.ObjectType}' does not have the 'CustomProperties' member!");
        }

        var mainGroup = this.GetMainGroup();

        var tabLayoutGroup = this.UpdateCustomPropertiesTabGroup(mainGroup);

        if (tabLayoutGroup is not null)
        {
            var item = customPropertiesMemberInfo.CreateDefaultLayoutViewItem(tabLayoutGroup);
            item.ShowCaption = false;
            item.CaptionLocation = DevExpress.Persistent.Base.Locations.Top;

            return true;
        }

        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static IModelNode? FindCustomPropertiesTabGroup(IModelTabbedGroup owner)
    {
        return owner.GetNode(TAB_CUSTOM_PROPERTIES_ID);
    }

    private IModelLayoutGroup? UpdateCustomPropertiesTabGroup(IModelTabbedGroup owner)
    {
        // Remove existing
        FindCustomPropertiesTabGroup(owner)?.Remove();

        // Add new
        if (this.IsCustomPropertiesTabSupported)
        {
            // Index 100 puts the tab directly after the main page. The documents, comments and
            // other-relations tabs are re-pinned to 10100, 10000 and 1000 so they stay after it.
            var output = owner.AddNode<IModelLayoutGroup>(TAB_CUSTOM_PROPERTIES_ID);

            var captionDict = new Dictionary<string, string>();
            captionDict["cs"] = CUSTOM_PROPERTIES_CS;
            captionDict["en"] = CUSTOM_PROPERTIES;
            captionDict[DEFAULT_LANGUAGE_ASPECT] = CUSTOM_PROPERTIES;

            this.SetCaptionForAllAspects(output, captionDict);

            output.ImageName = XafTypesInfo.Instance.FindTypeInfo(typeof(CustomPropertySchema)).GetImageName();
            output.Direction = FlowDirection.Horizontal;

            var docTab = FindDocumentTabGroup(owner);
            if (docTab is not null)
            {
                if (docTab.Index != 10100)
                {
                    docTab.Index = 10100;
                }
            }

            var commentTab = FindCommentTab(owner);
            if (commentTab is not null)
            {
                if (commentTab.Index != 10000)
                {
                    commentTab.Index = 10000;
                }
            }

            var otherRelationsTab = FindOtherRelationsTab(owner);
            if (otherRelationsTab is not null)
            {
                if (otherRelationsTab.Index != 1000)
                {
                    otherRelationsTab.Index = 1000;
                }
            }

            output.Index = 100;

            return output;
        }

        return null;
    }

    #region *Designed Collections*

    #region *Other relation Tab*

    public bool HasOtherRelationsTab()
    {
        var mainGroup = this.FindMainGroup();

        return mainGroup is not null && FindOtherRelationsTab(mainGroup) is not null;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static IModelNode? FindOtherRelationsTab(IModelTabbedGroup owner)
    {
        // Falls back to a caption match for "Other relations" or "Other Relations"; captions are
        // read in the current aspect.
        var output = owner.GetNode(TAB_OTHER_RELATIONS_ID);

        if (output is null)
        {
            output = owner.GetNodes<IModelLayoutGroup>()
                .Where(x =>
                {
                    string? caption = x.Caption;

                    return caption == OTHER_RELATIONS_TAB_NAME || caption == "Other Relations";
                })
                .OfType<IModelNode>()
                .FirstOrDefault();
        }

        return output;
    }

    public bool UpdateOtherRelationsTab(XafApplication? application = null)
    {
        var mainGroup = this.GetMainGroup();

        // The old tab's index is kept so its position survives the rebuild; 1000 is used when
        // there was none. The tab is removed even when no collections remain and false is
        // returned.
        var index = FindOtherRelationsTab(mainGroup)?.Index ?? 1000;
        FindOtherRelationsTab(mainGroup)?.Remove();

        if (this.DesignedCollectionMembers.Length == 0)
        {
            return false;
        }

        Dictionary<IModelPropertyEditor, IModelLayoutGroup> alreadyExistsProperties = new();
        // Collects list editors already placed in any tab with a non-negative index. The old
        // other-relations tab was just removed, so its collections are not treated as placed
        // elsewhere.
        foreach (var layoutGroupInMainGroup in mainGroup)
        {
            if (layoutGroupInMainGroup.Index is not null)
            {
                if (layoutGroupInMainGroup.Index is not null)
                {
                    if (layoutGroupInMainGroup.Index >= 0)
                    {
                        var usedPropertyEditors = this.FindAllUsedPropetyEditors(layoutGroupInMainGroup);

                        foreach (var usedPropertyEditor in usedPropertyEditors)
                        {
                            if (usedPropertyEditor.Key.ModelMember?.MemberInfo is not null)
                            {
                                if (usedPropertyEditor.Key.ModelMember.MemberInfo.IsList && usedPropertyEditor.Key.ModelMember.MemberInfo.MemberType != typeof(byte))
                                {
                                    alreadyExistsProperties[usedPropertyEditor.Key] = usedPropertyEditor.Value;
                                }
                            }
                        }
                    }
                }
            }
        }

        // the tab containing collections is always below the first tab ("General" tab)
        var outputGroup = mainGroup.AddNode<IModelLayoutGroup>(TAB_OTHER_RELATIONS_ID);

        // Captions follow the same per-aspect rules as the other tabs; only the default aspect
        // gets the English text.
        var caption = new Dictionary<string, string>();
        caption["cs"] = OTHER_RELATIONS_TAB_NAME_CZ;
        caption["en"] = OTHER_RELATIONS_TAB_NAME;
        caption[DEFAULT_LANGUAGE_ASPECT] = OTHER_RELATIONS_TAB_NAME;

        this.SetCaptionForAllAspects(outputGroup, caption);

        outputGroup.Index = index;
        outputGroup.CaptionLocation = DevExpress.Persistent.Base.Locations.Top;
        outputGroup.CaptionHorizontalAlignment = HorzAlignment.Default;
        outputGroup.CaptionVerticalAlignment = VertAlignment.Default;
        outputGroup.ImageName = OtherRelationsTabImageName;

        // Each collection becomes its own tab inside this nested tabbed group, in name order.
        var otherRelationsMainGroup = outputGroup.AddNode<IModelTabbedGroup>("OtherRelationsMainGroup");
        otherRelationsMainGroup.Direction = FlowDirection.Horizontal;
        otherRelationsMainGroup.CaptionLocation = DevExpress.Persistent.Base.Locations.Right;
        otherRelationsMainGroup.ShowCaption = false;
        otherRelationsMainGroup.RelativeSize = 100;

        foreach (ElrivioMemberInfo member in this.DesignedCollectionMembers.OrderBy(x => x.Name))
        {
            var memberGroupId = member.Name + "MainGroup";

            // Check existing property editors -> move into this new group
            if (alreadyExistsProperties.Any(x => x.Key.ModelMember.MemberInfo.Name == member.Name))
            {
                // The wait form is hidden while the question is shown and shown again afterwards,
                // but only when an application is passed.
                if (application is not null)
                    application.HideWaitForm();

                // Answering No leaves the collection where it is and gives it no inner tab here.
                if (XtraMessageBox.Show($"Collection with property name: '{member.Name}' already exists in Detail View.{Environment.NewLine}{Environment.NewLine}Move this collections to the 'Other relations tab'?", "Collection found in DetailView", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    if (application is not null)
                        application.ShowWaitForm();
                    continue;
                }

                if (application is not null)
                    application.ShowWaitForm();

                var propertyEditorsToRemove = alreadyExistsProperties.Where(x => x.Key.ModelMember.MemberInfo.Name == member.Name).ToArray();

                // Find empty properties and remove

                foreach (var item in propertyEditorsToRemove)
                {
                    // Answering Yes removes the collection's layout items and its editor node.
                    // Groups left empty are removed, and so is their tabbed parent if it becomes
                    // empty, except the General row group and the main group.
                    foreach (var layoutItem in item.Value.GetNodes<IModelLayoutViewItem>().Where(x => x.ViewItem == item.Key).ToArray())
                    {
                        layoutItem.Remove();
                    }

                    item.Key.Remove();

                    if (item.Value.NodeCount == 0
                            && item.Value.Id != "Row_GeneralGroup"
                            && item.Value != mainGroup)
                    {
                        var outerTabbedGroup = item.Value.Parent;

                        item.Value.Remove();

                        if (outerTabbedGroup is IModelTabbedGroup tabbedGroup
                                && tabbedGroup.NodeCount == 0
                                && tabbedGroup != mainGroup
                                && tabbedGroup.Id != "Row_GeneralGroup")
                        {
                            tabbedGroup.Remove();
                        }
                    }
                }
            }

            var memberGroup = otherRelationsMainGroup.AddNode<IModelLayoutGroup>(memberGroupId);
            this.SetCaptionForAllAspects(memberGroup, member);
            memberGroup.ImageName = member.ListElementTypeInfo.GetImageName();
            memberGroup.HorizontalAlign = StaticHorizontalAlign.NotSet;
            // Inner tab indexes count up from the tab's own index; example: index 1000 gives 1000,
            // 1001, 1002 in name order.
            memberGroup.Index = index++;
            memberGroup.Direction = FlowDirection.Horizontal;

            var memberView = member.CreateDefaultLayoutViewItem(memberGroup);

            if (memberView is null)
            {
                // A collection that cannot be given a view item throws, leaving any changes
                // already made in place.
                throw new InvalidOperationException("Unable to create a ViewItem representing " + member.Name + ".");
            }

            memberView.ShowCaption = false;
            memberView.CaptionLocation = DevExpress.Persistent.Base.Locations.Left;
        }
        return true;
    }

    #endregion *Other relation Tab*

    #endregion *Designed Collections*

    #endregion *CustomProperties*

    /// <summary>
    /// Returns the last existing column group ('Column_3' down to 'Column_0') of the main tab,
    /// otherwise the first layout group of the main tab.
    /// </summary>
    public IModelLayoutGroup GetGroupForHowToElements()
    {
        // Looks for the highest-numbered column from Column_3 down to Column_0, then falls back to
        // the page's first group, which can be null.
        var mainGroup = this.GetMainGroup().GetNode(TAB_MAIN_ID) as IModelLayoutGroup;

        if (mainGroup is null)
        {
            throw ResponsibleActorException.User("Invalid detail view layout. Main tab group must have 'Tab_Main' ID.");
        }

        for (int i = 3; i >= 0; i--)
        {
            var itemId = $"Column_{i}";
            var column = mainGroup.GetNode(itemId) as IModelLayoutGroup;

            if (column is not null)
            {
                return column;
            }
        }

        return mainGroup.GetNodes<IModelLayoutGroup>().FirstOrDefault();
    }

    /// <summary>
    /// <para>'columnCount' is a the number of wanted columns in DetailView.</para>
    /// <para> - Valid range value is 1 - 3</para>
    /// <para> - Other values are tolerated just like that 1 value</para>
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void UpdateDetailViewColumnLayout(int columnCount)
    {
        // Re-shapes the main page to columnCount columns. Values of 0 or less remove all three
        // columns; values above 3 behave like 3.
        var mainGroup = this.GetMainGroup().GetNode(TAB_MAIN_ID) as IModelLayoutGroup;

        string[] columnsIds = new[] { "Column_0", "Column_1", "Column_2", "Column_Last" };

        if (mainGroup is null)
        {
            throw ResponsibleActorException.User("Invalid detail view layout. Main tab group must have 'Tab_Main' ID.");
        }

        // An empty page is accepted; any child besides the three columns and Column_Last makes the
        // method throw, listing the expected Ids.
        if (mainGroup.Count > 0 && !mainGroup.All(x => columnsIds.Contains(x.Id)))
        {
            var invalidGroup = mainGroup.FirstOrDefault(x => !columnsIds.Contains(x.Id));
            var sb = new StringBuilder(100);
            sb.AppendLine("Invalid detail view layout. Main tab group must have only this groups (columns):");
            sb.AppendLine();
            sb.AppendLine(" - Column_0 => first column");
            sb.AppendLine(" - Column_1 => second column");
            sb.AppendLine(" - Column_2 => third column");
            sb.AppendLine(" - Column_Last => last column width relative with to fill empty space");
            sb.AppendLine();
            sb.AppendLine($"Current main group has unrecognized node with Id '{invalidGroup.Id}'.");

            throw ResponsibleActorException.User(sb.ToString());
        }

        // Column_Last is removed first and re-added at the end, so it is recreated even when the
        // column count does not change.
        mainGroup.GetNode("Column_Last")?.Remove();

        for (var columnIndex = 0; columnIndex < 3; columnIndex++)
        {
            var groupId = $"Column_{columnIndex}";

            var column = mainGroup.GetNode(groupId);

            if (columnIndex < columnCount)
            {
                if (column is null)
                {
                    // A new column gets a row group and a 520 x 0 fixed empty item at index 10000,
                    // matching the structure LayoutPageGroup builds.
                    column = this.CreateColumnGroup(mainGroup, columnIndex);

                    this.CreateRowGroup((IModelWinLayoutGroup)column, columnIndex);

                    var emptySpace = column.AddNode<IModelLayoutViewItem>($"Row_FixedEmptySpace_Column_{columnIndex}");
                    emptySpace.Index = 10000;
                    emptySpace.SizeConstraintsType = XafSizeConstraintsType.Custom;
                    emptySpace.MinSize = new Size(520, 0);
                    emptySpace.MaxSize = new Size(520, 0);
                }
            }
            else
            {
                if (column is not null)
                {
                    // Removing a column removes its layout items; the method does not touch the
                    // detail view Items.
                    column.Remove();
                }
            }
        }

        var lastColumn = mainGroup.AddNode<IModelLayoutGroup>("Column_Last");
        var emptySpaceForRelative = lastColumn.AddNode<IModelLayoutViewItem>("Row_RelativeEmptySpace_Column_Last");
        emptySpaceForRelative.Index = 0;
        emptySpaceForRelative.SizeConstraintsType = XafSizeConstraintsType.Custom;
        emptySpaceForRelative.MinSize = new Size(0, 0);
        emptySpaceForRelative.MaxSize = new Size(0, 0);
    }

    public void AddHowToGroup(DetailView detailView)
    {
        // get active layout manager
        if (detailView.LayoutManager is WinLayoutManager winLayoutManager)
        {
            // get instance of element from AM
            var g = this.GetHowToLayoutItem(detailView);
            // Requires a WinForms layout manager and does nothing otherwise. Any existing how-to
            // nodes are read from the live layout control before rebuilding.
            if (g is null)
            {
                g = new LayoutHowToItem();
            }

            // if element exists -> delete element (if recompute)
            g.ModelItem?.Remove();
            // The old text and layout item are removed and cleared, so both are always created
            // anew below.
            g.ModelText?.Remove();
            g.ModelItem = null;
            g.ModelText = null;

            // create group and texte element if element not exists
            if (g.ModelGroup is null)
            {
                // what group use...
                var lastGroupForAdd = this.GetGroupForHowToElements();
                // Without an existing group, a new one goes into the group picked by
                // GetGroupForHowToElements, at index 9000 so it stays ahead of the column's fixed
                // empty item at 10000.
                if (lastGroupForAdd is null)
                {
                    throw ResponsibleActorException.User("Invalid detail view layout.");
                }

                g.ModelGroup = lastGroupForAdd.AddNode<IModelLayoutGroup>("HowTo_Group");

                g.ModelGroup.ImageName = "Icon_HowTo";
                g.ModelGroup.Index = 9000;
                g.ModelGroup.IsCollapsibleGroup = false;
                g.ModelGroup.Direction = FlowDirection.Vertical;
                ((IModelWinLayoutGroup)g.ModelGroup).TextAlignMode = TextAlignModeGroup.UseParentOptions;
                g.ModelGroup.ShowCaption = true;
            }
            else
            {
                // An existing group keeps its place and settings; only its children are removed.
                g.ModelGroup.ClearNodes();
            }

            // Regional keys such as "cs-CZ" and "en-US" are written only when the model defines
            // those aspects.
            var caption = new Dictionary<string, string>();
            caption[DEFAULT_LANGUAGE_ASPECT] = HOW_TO_CAPTION_EN;
            caption["cs"] = HOW_TO_CAPTION_CS;
            caption["cs-CZ"] = HOW_TO_CAPTION_CS;
            caption["en"] = HOW_TO_CAPTION_EN;
            caption["en-US"] = HOW_TO_CAPTION_EN;

            // set caption to group
            this.SetCaptionForAllAspects(g.ModelGroup, caption);

            // text...
            var model = detailView.Model;

            // The static text is added to the items of the view's own model, with placeholder text
            // meant to be edited in the application model.
            g.ModelText ??= model.Items.AddNode<IModelStaticText>("HowTo_Text");

            g.ModelText.HorizontalAlign = StaticHorizontalAlign.NotSet;
            g.ModelText.VerticalAlign = StaticVerticalAlign.Top;
            g.ModelText.Caption = "HowTo_Text";
            g.ModelText.Text = "<b>• TODO: change text in the AM</b>";

            if (g.ModelItem is null)
            {
                g.ModelItem = g.ModelGroup.AddNode<IModelLayoutViewItem>("HowTo_ViewItem");
                g.ModelItem.ViewItem = g.ModelText;
                g.ModelItem.Index = 0;
            }

            // empty space at end of group
            var emptySpace = g.ModelGroup.AddNode<IModelLayoutViewItem>("HowTo_EmptyItem");
            // Index 100 places the empty item after the text item at index 0.
            emptySpace.Index = 100;
            emptySpace.SizeConstraintsType = XafSizeConstraintsType.Custom;
        }
    }

    public bool HasHowToGroup(DetailView detailView)
    {
        return this.GetHowToLayoutItem(detailView) is not null;
    }

    public LayoutHowToItem? GetHowToLayoutItem(DetailView detailView)
    {
        // Reads the live LayoutControl rather than only the model; the cast throws when the
        // container is not a LayoutControl.
        if (detailView.LayoutManager is WinLayoutManager winLayoutManager)
        {
            var layoutControl = (LayoutControl)winLayoutManager.Container;

            var groupNode = layoutControl.Items
                .OfType<XafLayoutControlGroup>()
                .Where(x => x.Model is not null && x.Model.Id == "HowTo_Group")
                .Select(x => x.Model)
                .FirstOrDefault();

            // The layout item counts only when its view item is a static text.
            var itemNode = layoutControl.Items
                .OfType<XafLayoutControlItem>()
                .Where(x => x.Model is not null && x.Model.Id == "HowTo_ViewItem")
                .Select(x => x.Model)
                .OfType<IModelLayoutViewItem>()
                .Where(x => x.ViewItem is IModelStaticText)
                .FirstOrDefault();

            var textNode = itemNode?.ViewItem as IModelStaticText;

            if (textNode is null)
            {
                // When the text is not reachable through the layout item, it is looked up by Id
                // among the detail view items.
                textNode = ModelDetailView.Items.OfType<IModelStaticText>().Where(x => x.Id == "HowTo_Text").FirstOrDefault();
            }

            // The group alone decides the result; the item and text may be null in the returned
            // object.
            if (groupNode is not null)
            {
                return new LayoutHowToItem
                {
                    ModelGroup = groupNode,
                    ModelItem = itemNode,
                    ModelText = textNode,
                };
            }
        }

        return null;
    }

    public bool HasNewLayout()
    {
        return this.FindMainGroup() is not null;
    }

    private IModelTabbedGroup? FindMainGroup()
    {
        // Null when no "Main" node exists or it is not a tabbed group, such as a layout generated
        // by default.
        return this.ModelDetailView.Layout["Main"] as IModelTabbedGroup;
    }

    private IModelTabbedGroup GetMainGroup()
    {
        var mainGroup = this.FindMainGroup();

        if (mainGroup is null)
        {
            var output = ResponsibleActorException.User("DetailView has not been layouted yet, MainGroup does not exist. Main group must be of type IModelTabbedGroup. Use LayoutCurrentView action!");
            throw output;
        }

        return mainGroup;
    }

    private IModelTabbedGroup FindOrCreateMainTabbedGroup()
    {
        // Only returns the existing group and throws through GetMainGroup when it is missing.
        return this.GetMainGroup();
    }

    /// <summary>
    /// Recreates the main tabbed group and returns it.
    /// </summary>
    private IModelTabbedGroup RecreateCreateMainTabbedGroup()
    {
        // Every layout node and every view item is removed, including items not created by this
        // designer.
        this.ModelDetailView.Layout.ClearNodes();
        this.ModelDetailView.Items.ClearNodes();

        // Create the main tab group
        var output = this.ModelDetailView.Layout.AddNode<IModelTabbedGroup>("Main");

        // "Main" is the single root: tabs in one row (MultiLine off), full relative size, no
        // caption shown.
        output.CaptionHorizontalAlignment = DevExpress.Utils.HorzAlignment.Default;
        output.CaptionLocation = DevExpress.Persistent.Base.Locations.Top;
        output.CaptionVerticalAlignment = DevExpress.Utils.VertAlignment.Default;
        output.CaptionWordWrap = WordWrap.NoWrap;
        output.Direction = FlowDirection.Horizontal;
        output.ShowCaption = false;
        output.RelativeSize = 100;
        output.Caption = "Main";
        output.Index = 0;
        output.MultiLine = false;

        return output;
    }

    #region Static methods

    private static (IModelPropertyEditor, ElrivioMemberInfo) FindOrCreateModelPropertyEditor(ElrivioMemberInfo memberInfo, IModelDetailView modelDetailView)
    {
        // Items are looked up by member name, so an existing editor and its settings are reused. A
        // new editor gets the member name as PropertyName and as its Id on both interfaces.
        var output = modelDetailView.Items[memberInfo.Name] as IModelPropertyEditor;

        if (output is null)
        {
            output = modelDetailView.Items.AddNode<IModelPropertyEditor>();
            output.PropertyName = memberInfo.Name;
            ((IModelLayoutElement)output).Id = memberInfo.Name;
            ((IModelViewItem)output).Id = memberInfo.Name;
        }

        // This otherwise warning, which can be very confusing!
        if (memberInfo.IsImage())
        {
            output.NullText = " ";
        }

        return (output, memberInfo);
    }

    private static IModelViewLayoutElement CreateDefaultLayoutViewItem(ElrivioMemberInfo member, IModelWinLayoutGroup group, IModelDetailView modelDetailView)
    {
        ElrivioArgumentException.ThrowIfNull(member, nameof(member));
        ElrivioArgumentException.ThrowIfNull(group, nameof(group));
        ElrivioArgumentException.ThrowIfNull(modelDetailView, nameof(modelDetailView));

        var modelWrapper = FindOrCreateModelPropertyEditor(member, modelDetailView);
        var modelEditor = modelWrapper.Item1;
        var memberInfo = modelWrapper.Item2;

        // Reuses the group's layout item with the member's name when present, so repeated layout
        // runs do not add duplicates.
        var output = (group.GetNode(member.Name) as IModelLayoutViewItem) ?? group.AddNode<IModelLayoutViewItem>(member.Name);

        output.ViewItem = modelEditor;

        if (member.IsList && !member.IsImage())
        {
            // For collections the editor is bound to the nested list view with the composed Id;
            // when no view with that Id exists, View becomes null.
            var nestedListViewId = group.Application.ComposeNestedListViewId(member);
            modelEditor.View = modelEditor.Views.FirstOrDefault(i => i.Id == nestedListViewId);
        }
        else
        {
            // Scalars start with default sizing. Image and code editors then get a 100-pixel
            // minimum height, and multi-line editors other than popup criteria put the caption on
            // top.
            output.SizeConstraintsType = XafSizeConstraintsType.Default;
            output.MinSize = new Size(0, 0);
            output.MaxSize = new Size(0, 0);

            if (member.IsImage())
            {
                output.MinSize = new Size(0, 100);
                output.SizeConstraintsType = XafSizeConstraintsType.Custom;
                output.CaptionLocation = DevExpress.Persistent.Base.Locations.Top;
            }

            if (typeof(CodePropertyEditor).IsAssignableFrom(modelEditor.PropertyEditorType))
            {
                output.MinSize = new Size(0, 100);
                output.SizeConstraintsType = XafSizeConstraintsType.Custom;
            }

            if (modelEditor.RowCount > 1 && !typeof(PopupCriteriaPropertyEditor).IsAssignableFrom(modelEditor.PropertyEditorType))
            {
                output.CaptionVerticalAlignment = VertAlignment.Top;
                output.CaptionLocation = DevExpress.Persistent.Base.Locations.Top;
            }

            // It is neccessary to resize all item after layout, point of this relativeSize is to remove warnings
            output.RelativeSize = 0;
        }

        // The custom properties editor gets a 600-pixel minimum height and a hidden caption,
        // whatever the earlier branches set.
        if (modelEditor is not null && modelEditor.PropertyEditorType is not null
            && typeof(ElrivioCustomPropertiesEditor).IsAssignableFrom(modelEditor.PropertyEditorType))
        {
            output.MinSize = new Size(0, 600);

            if (output is IModelWinLayoutItem winOutput)
            {
                winOutput.TextAlignMode = TextAlignModeItem.CustomSize;
                winOutput.ShowCaption = false;
            }
        }

        if (CustomizePropertyLayoutItem is not null)
        {
            // Handlers receive the finished layout item and can override any setting made above.
            var args = new CustomizeModelPropertyLayoutItemArgs(output, memberInfo, modelEditor);
            CustomizePropertyLayoutItem(null, args);
        }

        return output;
    }

    #endregion *Static methods*
}
