/*
 * Rebuilds a detail view's application-model layout from a content tree supplied by a layout
 * source. LayoutView clears the existing items and layout, requires a tabbed group at the root,
 * and wraps that group in an outer group. It then recurses through the two LayoutGroup overloads,
 * which create groups, tab groups or property layout items depending on each item's content type.
 * LayoutProperty reuses or creates property editors in Model.Items, so repeated placements of one
 * property share a single editor. Captions are written once for every model aspect. A static
 * builder type chooses which ConfigurationLayoutBuilder CreateConfigurationDetailLayouter
 * instantiates.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.Utils;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Code.Layout;

namespace VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign {
    public class DetailViewLayouter : XafViewDesigner {
        /// <summary>
        /// This value is shared by every instance and is replaced through
        /// RegisterConfigurationLaoyutBuilder, so it affects all later calls to
        /// CreateConfigurationDetailLayouter.
        /// </summary>
        public static Type ConfigurationLayoutBuilderType { get; private set; } = typeof(ConfigurationLayoutBuilder);

        private IModelDetailView Model { get; }
        private IDetailViewLayouterSource LayoutSource { get; }

        public DetailViewLayouter(IDetailViewLayouterSource layoutSource, IModelDetailView model) {
            Model = model;
            LayoutSource = layoutSource;
        }

        public override void LayoutView() {
            // Both collections are cleared first so the result depends only on the layout source;
            // LayoutProperty then refills Items as properties are placed.
            Model.Items.ClearNodes();
            Model.Layout.ClearNodes();

            string wrapperId = "Main_Wrapper";
            var content = LayoutSource.GetDetailViewLayout();
            // Only a tabbed-group root is handled; any other root type throws after the model has
            // already been cleared.
            if (content.Type == LayoutContentType.TabbedGroup) {
                var wrapper = Model.Layout.AddNode<IModelLayoutGroup>(wrapperId);
                var layoutGroupInfo = GetTabbedGroup(content);
                LayoutGroup(wrapper, layoutGroupInfo);

                // Once the layout is built it is frozen, and it is also locked when the model
                // supports locking.
                Model.FreezeLayout = true;
                if (Model is IModelLayoutLocking lockableModel) {
                    lockableModel.LockLayout = true;
                }
            } else {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Items are ordered by Index, with Id breaking ties. Child groups are passed parentIsTab
        /// true so each becomes a tab page. Child tab groups and properties each get a caption-less
        /// group named Id plus "_Wrapper". A property whose member is a list with a known element
        /// type gives its wrapper the image "BO_" plus that type's name; for example, a list of
        /// Order yields "BO_Order".
        /// </summary>
        private void LayoutGroup(IModelNode parent, LayoutTabGroupInfo tabbedGroupInfo) {
            var group = parent.AddNode<IModelTabbedGroup>(tabbedGroupInfo.Id ?? "");
            group.Direction = tabbedGroupInfo.Direction;
            group.CaptionLocation = tabbedGroupInfo.CaptionLocation;
            group.ShowCaption = tabbedGroupInfo.ShowCaption;
            group.RelativeSize = tabbedGroupInfo.RelativeSize;
            group.Index = tabbedGroupInfo.Index;

            foreach (var info in tabbedGroupInfo.Items.OrderBy(x => x.Index).ThenBy(x => x.Id)) {
                if (info.Type == LayoutContentType.Group) {
                    var layoutGroupInfo = GetGroup(info);
                    LayoutGroup(group, layoutGroupInfo, true);
                } else if (info.Type == LayoutContentType.TabbedGroup) {
                    var g = group.AddNode<IModelLayoutGroup>(info.Id + "_Wrapper");
                    g.ShowCaption = false;
                    var tabbedGroupInfoChild = GetTabbedGroup(info);
                    LayoutGroup(g, tabbedGroupInfoChild);
                } else if (info.Type == LayoutContentType.Property) {
                    var g = group.AddNode<IModelLayoutGroup>(info.Id + "_Wrapper");
                    var layoutPropertyInfo = GetProperty(info);
                    var item = LayoutProperty(g, layoutPropertyInfo);
                    if (item.ViewItem is IModelPropertyEditor propertyEditor) {
                        if (propertyEditor.ModelMember?.MemberInfo is not null) {
                            var memberInfo = propertyEditor.ModelMember.MemberInfo;
                            if (memberInfo.IsList && memberInfo.ListElementType is not null) {
                                var typename = memberInfo.ListElementType.Name;
                                g.ImageName = "BO_" + typename;
                            }
                        }
                    }

                    // A tab that holds only this property gives it relative size 100, so it fills
                    // the page.
                    if (tabbedGroupInfo.Items.Count == 1) {
                        item.RelativeSize = 100;
                    }
                } else {
                    throw new NotSupportedException($"LayoutContentType '{info.Type}' is not supported!");
                }
            }
        }

        /// <summary>
        /// A null localizer leaves the caption untouched. Otherwise the caption is set for the
        /// current aspect first. The application is then switched to each other aspect in turn so
        /// that aspect's text is stored, and the original aspect is restored at the end.
        /// </summary>
        private void SetCaptions(IModelLayoutElementWithCaption element, LayoutLocalizer layoutLocalizer) {
            if (layoutLocalizer is not null) {
                var application = (ModelApplicationBase)Model.Application;
                var currentAspect = application.CurrentAspect;
                element.Caption = layoutLocalizer.GetLocalziation(currentAspect);
                foreach (string aspect in application.GetAspectNames()) {
                    if (currentAspect != aspect) {
                        application.SetCurrentAspect(aspect);
                        element.Caption = layoutLocalizer.GetLocalziation(aspect);
                    }
                }
                // The current aspect is application-wide state, so without this restore later
                // model edits would land in whichever aspect was visited last.
                application.SetCurrentAspect(currentAspect);
            }
        }

        private void LayoutGroup(IModelNode parent, LayoutGroupInfo groupInfo, bool parentIsTab) {
            var group = parent.AddNode<IModelLayoutGroup>(groupInfo.Id ?? "");
            group.Direction = groupInfo.Direction;
            group.CaptionLocation = groupInfo.CaptionLocation;
            group.ShowCaption = groupInfo.ShowCaption;
            group.RelativeSize = groupInfo.RelativeSize;
            group.Index = groupInfo.Index;
            group.ImageName = groupInfo.ImageName;

            SetCaptions(group, groupInfo.Caption);

            // Inside a tab, this group becomes the tab page and gets a wrapped caption. Its
            // children go into an inner caption-less "_Wrapper" group, and from here on group
            // refers to that inner group.
            if (parentIsTab) {
                group.CaptionWordWrap = WordWrap.Wrap;
                group = group.AddNode<IModelLayoutGroup>(groupInfo.Id + "_Wrapper");
                group.ShowCaption = false;
            }

            // Unlike the tab overload, items here are ordered by Index only; items with equal
            // Index keep their source order because OrderBy is stable.
            foreach (var info in groupInfo.Items.OrderBy(x => x.Index)) {
                if (info.Type == LayoutContentType.Group) {
                    var layoutGroupInfo = GetGroup(info);
                    LayoutGroup(group, layoutGroupInfo, false);
                } else if (info.Type == LayoutContentType.TabbedGroup) {
                    var layoutGroupInfo = GetTabbedGroup(info);
                    LayoutGroup(group, layoutGroupInfo);
                } else if (info.Type == LayoutContentType.Property) {
                    var layoutPropertyInfo = GetProperty(info);
                    LayoutProperty(group, layoutPropertyInfo);
                } else {
                    throw new NotImplementedException();
                }
            }

            // Captions are set again for a group that holds a single property. This is skipped
            // when parentIsTab replaced group with the inner wrapper, because that wrapper's Id
            // ends in "_Wrapper".
            if (groupInfo.Items.Count == 1) {
                if (groupInfo.Items.All(x => x is LayoutPropertyInfo) && !group.Id.EndsWith("_Wrapper")) {
                    SetCaptions(group, groupInfo.Caption);
                }
            }

            if (groupInfo.Items.Count > 0) {
                if (groupInfo.RelativeSizeOfTheEmptySpaceOnTheEnd.HasValue) {
                    // This trailing spacer gets index int.MaxValue so it sorts after every real
                    // item. It is added only when the group has items and an empty-space size is
                    // configured.
                    var item = group.AddNode<IModelLayoutViewItem>("Empty_Item");
                    item.Index = int.MaxValue;
                    item.RelativeSize = groupInfo.RelativeSizeOfTheEmptySpaceOnTheEnd.Value;
                }
            }
        }

        /// <summary>
        /// An existing editor is found by property name, so only newly created editors get RowCount
        /// and the PropertyEditorType check. Each call still adds a new layout item under parent,
        /// linked to the editor and carrying the info's Index.
        /// </summary>
        private IModelLayoutViewItem LayoutProperty(IModelNode parent, LayoutPropertyInfo propertyInfo) {
            var view = Model.Items.OfType<IModelPropertyEditor>().FirstOrDefault(x => x.PropertyName == propertyInfo.PropertyName);
            if (view is null) {
                view = Model.Items.AddNode<IModelPropertyEditor>(propertyInfo.PropertyName);
                view.PropertyName = propertyInfo.PropertyName;

                if (propertyInfo.RowCount.HasValue) {
                    view.RowCount = propertyInfo.RowCount.Value;
                }

                if (view.PropertyEditorType == null) {
                    throw new InvalidOperationException("PropertyEditor doesn't have PropertyEditorType! View: " + Model.Id + ", Property: " + propertyInfo.PropertyName);
                }
            }

            var l = parent.AddNode<IModelLayoutViewItem>(propertyInfo.PropertyName);
            l.ViewItem = view;
            l.Index = propertyInfo.Index;
            return l;
        }

        /// <summary>
        /// Like GetGroup and GetTabbedGroup below, this returns info as the expected subtype or
        /// throws InvalidOperationException with the runtime type, so an item's Type must match its
        /// class.
        /// </summary>
        private LayoutPropertyInfo GetProperty(LayoutContentInfo info) {
            if (info is not LayoutPropertyInfo propertyInfo) {
                throw new InvalidOperationException($"Argument 'info' is not assignable from GroupInfo! info: {info.GetType()}");
            }
            return propertyInfo;
        }


        private LayoutGroupInfo GetGroup(LayoutContentInfo info) {
            if (info is not LayoutGroupInfo layoutGroupInfo) {
                throw new InvalidOperationException($"Argument 'info' is not assignable from GroupInfo! info: {info.GetType()}");
            }
            return layoutGroupInfo;
        }

        private LayoutTabGroupInfo GetTabbedGroup(LayoutContentInfo info) {
            if (info is not LayoutTabGroupInfo layoutGroupInfo) {
                throw new InvalidOperationException($"Argument 'info' is not assignable from TabbedGroupInfo! info: {info.GetType()}");
            }
            return layoutGroupInfo;
        }
        /// <summary>
        /// Both of these overrides do nothing for detail view layouts.
        /// </summary>
        public override void AddDocumentTab() {
        }

        public override void RemoveAttachmentTab() {
        }

        public static void RegisterConfigurationLaoyutBuilder<T>() where T : ConfigurationLayoutBuilder {
            ConfigurationLayoutBuilderType = typeof(T);
        }

        /// <summary>
        /// The registered builder is created through Activator, so the registered type needs a
        /// public parameterless constructor; without one, creation throws.
        /// </summary>
        public static DetailViewLayouter CreateConfigurationDetailLayouter(IModelDetailView model) {
            return new DetailViewLayouter((ConfigurationLayoutBuilder)Activator.CreateInstance(ConfigurationLayoutBuilderType), model);
        }
    }
}
