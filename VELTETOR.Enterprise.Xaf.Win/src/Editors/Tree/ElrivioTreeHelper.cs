/*
 * Runs the dialogs for choosing or moving records in a hierarchy, and builds the criteria that
 * limit which tree nodes may be picked. Move first calls AskMoveConfirmationWhenNeeded. That
 * method can refuse a selection that is too large, or ask the user to confirm a change that
 * reaches descendants; only then does ShowInTree open in move mode. ShowInTree loads the starting
 * record into a fresh object space and merges lookup criteria from the edited member. It then
 * wires a dialog controller whose handlers share a list of selected nodes and a result set of
 * accepted Guids. CreateMoveCriteria and the data-source helpers turn member attributes and the
 * moved objects into criteria operators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.Xpo;
using DevExpress.XtraGrid.Columns;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using DateTime = System.DateTime;
using GeneralDialogResult =
     VELTETOR.Enterprise.UI.Dialogs.GeneralDialogResult;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Tree
{
    public static class ElrivioTreeHelper
    {
        /// <summary>
        /// Upper bound on how many records one move may take. Larger selections are refused with a
        /// warning before any query runs. It is settable, so the limit applies to every caller.
        /// </summary>
        public static int MOVE_LIMIT { get; set; } = 1000;

        /// <summary>
        /// Caps how many hierarchy paths the confirmation text lists. A result of exactly this many
        /// rows also signals that more may exist, which triggers a separate count query.
        /// </summary>
        private const int MESSAGE_LIMIT = 25;

        /// <summary>
        /// Returns true when the move may go ahead. For example, 1200 records against a MOVE_LIMIT
        /// of 1000 give a warning and false. One childless record gives true with no question. Two
        /// records, or one record with children, open a Yes/No question. An empty array also
        /// returns true, because neither confirmation condition holds.
        /// </summary>
        public static bool AskMoveConfirmationWhenNeeded(BaseWinApplication application,
            IHierarchySupported[] selectedAssets)
        {
            var doMove = true;

            if (selectedAssets.Length > MOVE_LIMIT)
            {
                doMove = false;
                var message = string.Format(LocalizationResource.AskMoveConfirmationWhenNeeded_CannotMoveMoreThan0RecordsAtOncePleaseReduceTheNumberOfSelectedItemsAndTryAgain
                    , MOVE_LIMIT);
                application.ShowWarning(message);
                return doMove;
            }

            bool doConfirm = (selectedAssets.Length == 1 && selectedAssets[0].HasChildren) || selectedAssets.Length > 1;

            if (doConfirm)
            {
                doMove = false;

                // Builds a comma-separated list of Guid literals in the criteria language's brace
                // form, such as {a}, {b}; the filter below uses this list twice.
                var sb = new StringBuilder(100);
                foreach (var asset in selectedAssets)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(',');
                        sb.Append(' ');
                    }

                    sb.Append($"{{{asset.Guid}}}");
                }

                var criteria = sb.ToString();
                // The preview queries only the first asset's type, so records of other types in
                // the selection are not counted.
                var typeInfo = selectedAssets.First().TypeInfo;
                // A separate session is opened for this preview and disposed afterwards, so the
                // caller's object space is not touched.
                using (var session = application.UnitOfWorkFactory.CreateSession())
                {
                    using (var view = new ElrivioXPView(session, typeInfo.Type))
                    {
                        view.AddProperty(nameof(IHierarchySupported.FullHierarchy), nameof(IHierarchySupported.FullHierarchy));
                        view.Sorting.Add(new SortProperty(nameof(IHierarchySupported.FullHierarchy),
                            DevExpress.Xpo.DB.SortingDirection.Ascending));
                        view.TopReturnedRecords = MESSAGE_LIMIT;
                        // Matches each selected record plus every record whose AllParentReferences
                        // include a selected record as Parent. TopReturnedRecords limits the
                        // fetched rows to MESSAGE_LIMIT.
                        view.Criteria = CriteriaOperator.Parse(
                            $"[{nameof(IGuidIdentifiedObject.Guid)}] IN ({criteria}) OR [AllParentReferences][{nameof(ITreeReference.Parent)}.{nameof(IGuidIdentifiedObject.Guid)} IN ({criteria})]"
                        );

                        int count = view.Count;
                        // Getting exactly MESSAGE_LIMIT rows means the true total may be larger,
                        // so a server-side Count() with the same criteria supplies the real
                        // number. For example, 3 selected roots with 40 descendants fetch 25 rows,
                        // the count query returns 43, and the dialog lists 25 paths followed by an
                        // ellipsis line.
                        if (view.Count == MESSAGE_LIMIT)
                        {
                            var countCriteria = CriteriaOperator.Parse("Count()");
                            count = Convert.ToInt32(session.Evaluate(typeInfo.Type, countCriteria, view.Criteria));
                        }

                        var sb2 = new StringBuilder(10);
                        sb2.AppendLine(string.Format(LocalizationResource.AskMoveConfirmationWhenNeeded_MovingTheSelectedRecordsAndTheirDescendantsWillAffectMultipleObjectsInTheHierarchyCount0
                            , count));
                        sb2.AppendLine();
                        foreach (ViewRecord objectRecord in view)
                        {
                            var name = (string)objectRecord[nameof(IHierarchySupported.FullHierarchy)];
                            sb2.AppendLine($" - {name}");
                        }

                        if (count > view.Count)
                        {
                            sb2.AppendLine(" ...");
                        }

                        sb2.AppendLine();
                        sb2.AppendLine(LocalizationResource.AskMoveConfirmationWhenNeeded_DoYouWantToContinue);

                        var caption = LocalizationResource.AskMoveConfirmationWhenNeeded_Hierarchy;
                        // Only an explicit Yes allows the move; any other answer leaves doMove
                        // false.
                        doMove = application.ShowQuestion(sb2.ToString(), caption) == GeneralDialogResult.Yes;
                    }
                }
            }

            return doMove;
        }

        /// <summary>
        /// Opens the tree in move mode so the user can pick a new parent, after the confirmation
        /// step. A refused or unconfirmed move returns an empty set without showing the tree, so an
        /// empty result looks the same as a cancelled tree dialog.
        /// </summary>
        public static HashSet<Guid> Move(BaseWinApplication application,
            XafTreeTypeConfiguration treeConfiguration,
            ElrivioMemberInfo parentMember,
            IHierarchySupported asset,
            IHierarchySupported[] selectedAssets,
            CriteriaOperator isValidCriteria = null)
        {
            var cancel = !AskMoveConfirmationWhenNeeded(application, selectedAssets);
            if (cancel)
            {
                return new HashSet<Guid>();
            }

            return ElrivioTreeHelper.ShowInTree(
                application, treeConfiguration, asset, TreeMode.Move,
                isValidCriteria,
                memberOptions: new TreeMemberOptions(parentMember, selectedAssets)
            );
        }

        /// <summary>
        /// Shows the tree chooser in the current window and returns the set that receives the
        /// accepted Guids. That same set is cleared on cancel and refilled on accept. In Select
        /// mode, a starting record that has been deleted or safely deleted makes the method throw a
        /// user-facing validation error instead of opening the dialog.
        /// </summary>
        public static HashSet<Guid> ShowInTree(BaseWinApplication application,
            XafTreeTypeConfiguration treeConfiguration,
            IHierarchySupported initialSelectedRecord,
            TreeMode mode,
            CriteriaOperator isValidCriteria = null,
            string okCaption = null,
            string cancelCaption = null,
            TreeMemberOptions memberOptions = null)

        {
            var acceptedAssets = new HashSet<Guid>();
            var selectedNodes = new List<TreeChooserNode>();
            // The chooser works in its own object space, and the initial record is fetched into
            // it, so the deletion state is read from this space.
            var objectSpace = application.CreateElrivioObjectSpace();

            var chooser = treeConfiguration.CreateTreeChooserFunc(objectSpace.ElrivioSession);
            chooser.Tree.TreeMode = mode;
            // The validity criteria are converted to a string and parsed by the new object space;
            // null clears Tree.Criteria.
            chooser.Tree.Criteria = isValidCriteria == null ? null : objectSpace.ParseCriteria(isValidCriteria.ToString());
            chooser.Record = objectSpace.GetObject<IHierarchySupported>(initialSelectedRecord);

            if (chooser.Record != null)
            {
                // A record that is marked deleted, or that carries a safe-deletion date, cannot be
                // the start node. In Select mode the object space is disposed before the throw,
                // because no view will take it over. In other modes the tree opens with no
                // preselected record.
                if (chooser.Record.IsDeleted || (chooser.Record is IBaseSafeDeleting safeDeletedobj && safeDeletedobj.DateSafelyDeleted != null))
                {
                    if (mode == TreeMode.Select)
                    {
                        var caption = chooser.Record.Name;
                        objectSpace.Dispose();
                        throw ModelValidationException.User(
                            string.Format(LocalizationResource.TheRecord0WasDeletedByAnotherUser,
                                caption));
                    }

                    chooser.Record = default;
                }
            }

            // Member lookup criteria are added only outside Select mode, and only when there is
            // exactly one selected object, using that object's own session. An absent lookup
            // criteria, or one equal to True, is replaced; any other criteria is ANDed with the
            // member criteria.
            if (mode != TreeMode.Select)
            {
                if (memberOptions?.MemberInfo != null)
                {
                    if (memberOptions.SelectedObjects?.Length == 1)
                    {
                        var otLookupCriteria = CreateTreeLookupCriteria(memberOptions.MemberInfo,
                            memberOptions.SelectedObjects[0].ElrivioSession, memberOptions.SelectedObjects);
                        if (chooser.LookupCriteria == null
                            || chooser.LookupCriteria.ToString() == CriteriaOperator.Parse("True").ToString())
                        {
                            chooser.LookupCriteria = otLookupCriteria;
                        }
                        else
                        {
                            chooser.LookupCriteria =
                                CriteriaOperator.And(chooser.LookupCriteria, otLookupCriteria);
                        }
                    }
                }
            }

            var dialogController = application.CreateController<DialogController>();
            dialogController.SaveOnAccept = false;
            // On accept, the chosen node Guids are copied into the result set. SaveOnAccept is
            // off, so the dialog commits nothing itself. An empty selection throws, which relies
            // on the accept action staying disabled until a node is chosen.
            dialogController.Accepting += (sender, e) =>
            {
                acceptedAssets.Clear();

                if (selectedNodes.Count == 0)
                {
                    throw new InvalidOperationException("values in selectedNodes must must fit to the availability criteria!");
                }

                acceptedAssets.AddRange(selectedNodes.Select(x => x.Guid));
            };
            dialogController.Cancelling += (sender, e) => { acceptedAssets.Clear(); };
            if (!String.IsNullOrWhiteSpace(okCaption))
            {
                dialogController.AcceptAction.Caption = okCaption;
            }

            if (!String.IsNullOrWhiteSpace(cancelCaption))
            {
                dialogController.CancelAction.Caption = cancelCaption;
            }

            var svp = new ShowViewParameters
            {
                CreatedView = application.CreateDetailView(objectSpace, chooser),
                TargetWindow = TargetWindow.Current,
                CreateAllControllers = true
            };
            svp.Controllers.Add(dialogController);

            // Once the controls exist, this handler requires a view item with the id 'Tree' of
            // type TreeChooserPropertyEditor. It then keeps selectedNodes and the accept action's
            // enabled state in step with that editor.
            svp.CreatedView.ControlsCreated += (sender, e) =>
            {
                var treeViewItem = (sender as DetailView).FindItem("Tree");
                var treeEditor = treeViewItem as TreeChooserPropertyEditor;
                if (treeEditor == null)
                {
                    throw new InvalidOperationException($"Asset chooser muset have view item with id 'Tree' of type {nameof(TreeChooserPropertyEditor)}!");
                }

                // Every toggle uses this one key in the Enabled list, so each handler overwrites
                // the previous state instead of adding another condition.
                const string acceptKey = "SelectedAtleastOneAvailableNode";
                selectedNodes.Clear();
                // MultiSelect tracks the checked nodes and enables accept when at least one is
                // checked. The other modes track the focused node and enable accept only when that
                // node exists and is valid. Each change also updates the chooser's displayed
                // count.
                if (mode == TreeMode.MultiSelect)
                {
                    selectedNodes.AddRange(treeEditor.CheckedNodes.Values);
                    dialogController.AcceptAction.Enabled[acceptKey] = treeEditor.CheckedNodes.Count > 0;
                    treeEditor.CheckedNodesChanged += (o, eventArgs) =>
                    {
                        selectedNodes.Clear();
                        selectedNodes.AddRange(treeEditor.CheckedNodes.Values);
                        dialogController.AcceptAction.Enabled[acceptKey] = selectedNodes.Count > 0;
                        chooser.UpdateSelectedRecordCount(selectedNodes.Count);
                    };
                }
                else
                {
                    selectedNodes.Add(treeEditor.FocusedNode);
                    dialogController.AcceptAction.Enabled[acceptKey] = treeEditor.FocusedNode?.IsValid ?? false;
                    treeEditor.FocusedNodeChanged += (o, eventArgs) =>
                    {
                        selectedNodes.Clear();
                        selectedNodes.Add(treeEditor.FocusedNode);
                        dialogController.AcceptAction.Enabled[acceptKey] = treeEditor.FocusedNode?.IsValid ?? false;
                        chooser.UpdateSelectedRecordCount(selectedNodes.Count);
                    };
                    // A double-click accepts only when the action is currently enabled, so an
                    // invalid node cannot be chosen this way.
                    treeEditor.FocusedNodeMouseDoubleClick += (o, eventArgs) =>
                    {
                        if ((bool)dialogController.AcceptAction.Enabled)
                        {
                            dialogController.AcceptAction.DoExecute();
                        }
                    };
                }
            };

            application.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
            return acceptedAssets;
        }

        /// <summary>
        /// Builds the criteria for valid new parents when moving objects. The member's data-source
        /// criteria, unless ignored, is ANDed with a condition that excludes every moved object and
        /// all of its descendants, so nothing can be placed under itself. New objects are left out
        /// of the exclusion. Returns null when neither part applies.
        /// </summary>
        public static CriteriaOperator CreateMoveCriteria(
            ElrivioMemberInfo memberInfo,
            IElrivioObjectSpace objectSpace,
            IHierarchySupported[] objects,
            bool ignoreDataSourceCriteria
        )
        {
            var dataSourceCriteria = !ignoreDataSourceCriteria
                    ? CreateDataSourceCriteria(memberInfo, objectSpace.ElrivioSession, objects)
                    : null;

            HashSet<Guid> existingParentOidSet = new HashSet<Guid>(
                objects.Where(x => !x.IsNewObject)
                    .Select(x => x.Guid));
            CriteriaOperator commonParentsCriteria = null;
            if (existingParentOidSet.Count > 0)
            {
                // A single Guid is passed through parameter placeholders, while several are
                // written out as a list of brace literals. For example, moving A and B yields
                // "Guid IN ({A}, {B}) = False" and also rules out any record with an
                // AllParentReferences Parent.Guid in that list. The interpolated bool is rendered
                // as False.
                if (existingParentOidSet.Count == 1)
                {
                    var parentGuid = existingParentOidSet.First();
                    commonParentsCriteria =
                        CriteriaOperator.Parse($"{nameof(IGuidIdentifiedObject.Guid)} != ?"
                                               + $" AND [AllParentReferences][{nameof(ITreeReference.Parent)}.{nameof(IGuidIdentifiedObject.Guid)} = ?] = {false}"
                            , parentGuid, parentGuid);
                }
                else
                {
                    StringBuilder strOids = new StringBuilder();
                    foreach (var otParent in existingParentOidSet)
                    {
                        if (strOids.Length > 0)
                        {
                            strOids.Append(", ");
                        }

                        strOids.Append($"{{{otParent}}}");
                    }

                    var strParents = strOids.ToString();
                    commonParentsCriteria = CriteriaOperator.Parse(
                        $"([{nameof(IGuidIdentifiedObject.Guid)}] IN ({strParents})) = {false}"
                        + $" AND [AllParentReferences][{nameof(ITreeReference.Parent)}.{nameof(IGuidIdentifiedObject.Guid)} IN ({strParents})] = {false}"
                    );
                }
            }


            if (dataSourceCriteria == null)
            {
                if (commonParentsCriteria == null)
                {
                    return null;
                }

                return commonParentsCriteria;
            }

            if (commonParentsCriteria == null)
            {
                return dataSourceCriteria;
            }

            return CriteriaOperator.And(dataSourceCriteria, commonParentsCriteria);
        }

        /// <summary>
        /// Uses the tree lookup criteria string from the member's lookup editor options attribute;
        /// a missing attribute gives null.
        /// </summary>
        public static CriteriaOperator CreateTreeLookupCriteria(
            ElrivioMemberInfo memberInfo,
            IElrivioSession session,
            IElrivioObject[] objects)
        {
            return CreateDataSourceCriteria(
                memberInfo,
                session,
                objects,
                memberInfo.LookupEditorOptionsAttribute?.TreeLookupCriteria);
        }

        /// <summary>
        /// Uses the string from the member's data-source criteria attribute; a missing attribute
        /// gives null.
        /// </summary>
        public static CriteriaOperator CreateDataSourceCriteria(
            ElrivioMemberInfo memberInfo,
            IElrivioSession session,
            IElrivioObject[] objects)
        {
            return CreateDataSourceCriteria(
                memberInfo,
                session,
                objects,
                memberInfo.DataSourceCriteriaAttribute?.DataSourceCriteria);
        }

        private static CriteriaOperator CreateDataSourceCriteria(
            ElrivioMemberInfo memberInfo,
            IElrivioSession session,
            IElrivioObject[] objects,
            string dataSourceCriteria)
        {
            CriteriaOperator dataSourceCriteriaOperator = null;

            if (!string.IsNullOrWhiteSpace(dataSourceCriteria))
            {
                // Criterias for Detail reference properties.
                if (dataSourceCriteria.Contains("'@This."))
                {
                    foreach (var currentObject in objects)
                    {
                        // Parameters are appended in the order the replacer invokes the callback,
                        // and ParseCriteria pairs them with the ? placeholders by position.
                        var parameters = new List<object>();

                        string realCriteria = ThisInplaceReplacer.Replace(dataSourceCriteria, (memberName) =>
                        {
                            parameters.Add(memberInfo.Owner.FindMember(memberName).GetValue(currentObject));
                            return "?"; // replace with ? (question mark)
                        });

                        if (dataSourceCriteriaOperator == null)
                        {
                            dataSourceCriteriaOperator =
                                session.ParseCriteria(realCriteria, parameters.ToArray());
                        }
                        else
                        {
                            dataSourceCriteriaOperator = CriteriaOperator.And(dataSourceCriteriaOperator,
                                session.ParseCriteria(realCriteria, parameters.ToArray()));
                        }
                    }
                }
                else
                {
                    dataSourceCriteriaOperator = session.ParseCriteria(dataSourceCriteria);
                }
            }

            return dataSourceCriteriaOperator;
        }
    }
}
