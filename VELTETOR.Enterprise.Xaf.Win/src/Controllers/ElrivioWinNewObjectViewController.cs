/*
 * Chooses the object space in which a new object is created from a list view, and keeps the
 * originating collection in step with the result. CreateObjectSpace either reuses the view's
 * space, opens a fresh one, or opens a nested space under the frame view's space. It stores its
 * choice in two private flags that New and OnCustomAddObjectToCollection read afterwards. Nested
 * creation moves the new view into the current window, and for many-to-many members the committed
 * object is added to the collection. OnObjectCreating disposes a cancelled separate space, creates
 * the object if no handler did and, in lookup popups, assigns it to the parent detail view's
 * member.
 */
#nullable enable
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
  /// <summary>
  ///   <para>A custom <see cref="WinNewObjectViewController"/>.</para>
  /// </summary>
  ///   <remarks>
  ///   <para>
  ///   Allows to create a new detail view within a nested object space (<see cref="XafApplication.CreateNestedObjectSpace"/>)
  ///   for popup views, one-to-one associations and nested list views with unsaved parent objects, in order to avoid modifications of the parent ObjectSpace.
  ///   </para>
  ///   <para>
  ///   For many-to-many associations the committed new object is added to the current collection source.
  ///   </para>
  /// </remarks>

#pragma warning disable DX9101 // Do not use obfuscation attribute
  public class ElrivioWinNewObjectViewController : WinNewObjectViewController, IElrivioController
  {
    #region Properties

    public bool ShowActionsInPermissionLookup => false;

    /// <summary>
    /// Reset at the start of every CreateObjectSpace call, so it describes only the most recent
    /// decision.
    /// </summary>
    private bool IsLastObjectSpaceNested { get; set; }

    private bool IsLastObjectSpaceForManyToMany { get; set; }

    #endregion

    #region Methods

    protected override void New(SingleChoiceActionExecuteEventArgs args)
    {
      base.New(args);
      if (IsLastObjectSpaceNested)
      {
        // Only the default target is replaced; an explicitly requested window is left as it is.
        if (args.ShowViewParameters.TargetWindow is TargetWindow.Default)
        {
          args.ShowViewParameters.TargetWindow = TargetWindow.Current;
        }
      }
    }

    protected override void OnCustomAddObjectToCollection(ProcessNewObjectEventArgs args)
    {
      base.OnCustomAddObjectToCollection(args);

      if (IsLastObjectSpaceForManyToMany)
      {
        // Handlers are attached only when every part they use is present, which lets the committed
        // handler use them without checks.
        if (args.ObjectSpace != null && args.CurrentCollectionSource != null && args.CurrentCollectionSource.ObjectSpace != null && args.NewObject != null)
        {
          // Both local functions capture args; the disposed handler detaches both, so the space
          // keeps no reference to them after disposal.
          args.ObjectSpace.Disposed += ElrivioObjectSpaceDisposedHandler;
          args.ObjectSpace.Committed += ElrivioObjectSpaceCommittedHandler;
        }
      }

      void ElrivioObjectSpaceDisposedHandler(object? sender, EventArgs e)
      {
        var elrivioObjectSpace = sender as IElrivioObjectSpace;
        ((IObjectSpace)elrivioObjectSpace!).Committed -= ElrivioObjectSpaceCommittedHandler;
        elrivioObjectSpace.Disposed -= ElrivioObjectSpaceDisposedHandler;
      }

      void ElrivioObjectSpaceCommittedHandler(object? sender, EventArgs e)
      {
        var collectionSource = args.CurrentCollectionSource;
        // For a nested space the commit goes into the parent space, so the object is fetched from
        // the collection's space and added directly.
        if (args.ObjectSpace is INestedObjectSpace)
        {
          collectionSource.Add(collectionSource.ObjectSpace.GetObject(args.NewObject));
          return;
        }

        if (collectionSource.DataAccessMode == CollectionSourceDataAccessMode.Client)
        {
          // With client data access and no pending changes, the collection's space is refreshed.
          // With pending changes, only the committed object is fetched and added instead of
          // reloading the space.
          if (!collectionSource.ObjectSpace.IsModified)
          {
            collectionSource.ObjectSpace.Refresh();
          }
          else
          {
            var committedObject = collectionSource.ObjectSpace.GetObject(args.NewObject);
            if (committedObject != null)
            {
              collectionSource.Add(committedObject);
            }
          }
        }
        else
        {
          // Other data access modes reload the collection from its data source.
          collectionSource.ResetCollection(false);
        }
      }
    }

    protected override IObjectSpace CreateObjectSpace(Type objectType)
    {
      IObjectSpace objectSpaceToReturn = null;
      IsLastObjectSpaceNested = false;
      IsLastObjectSpaceForManyToMany = false;

      // When neither condition holds, the new object is created in the view's existing object
      // space.
      if (Application.ShowDetailViewFrom(Frame) || View.ObjectSpace.Owner == View)
      {
        var nested = false;
        if (Frame.View is ListView listView)
        {
          // Show the new object in a popup-view
          // via application model settings
          if (ShowInNestedByApplicationModelSettings(listView))
          {
            // The model setting OpenNewObjectStyle = PopupView is checked before the other
            // conditions.
            nested = true;
          }
          else if (IsOneToOneAssociationPropertyEditor(Frame))
          {
            nested = true;
          }
          else if (!this.IsLookupPopupFrame() && !listView.IsRoot)
          {
            // Applies only to non-root list views outside lookup popups; a modified space or a
            // lookup list editor forces nesting.
            if (listView.ObjectSpace.IsModified || listView.GetViewTag()?.ListEditorType is KnownListEditorType.LookupList)
            {
              //
              // With an unsaved master object the creation of a new child object nested corrupts the ObjectSpace area
              //
              nested = true;
            }
            else if (listView.ObjectSpace is INestedObjectSpace listViewNestedObjectSpace)
            {
              //
              // With an unsaved parent object the creation of a new child object nested corrupts the ObjectSpace area
              //
              var parentObjectSpace = listViewNestedObjectSpace.ParentObjectSpace;
              // For example, a child list whose nested space hangs under a modified parent, or
              // under another nested space, is nested as well.
              if (parentObjectSpace?.IsModified == true || parentObjectSpace is INestedObjectSpace)
              {
                nested = true;
              }
            }

            // The many-to-many flag is set independently of nesting, but only within this branch.
            if (IsManyToManyAssociation(Frame))
            {
              IsLastObjectSpaceForManyToMany = true;
            }
          }
        }

        IsLastObjectSpaceNested = nested;
        // A nested space takes the frame view's space as its parent, so changes reach that space
        // only through a commit of the nested space.
        objectSpaceToReturn = nested switch {
                                false => Application.CreateElrivioObjectSpace(),
                                true => Application.CreateNestedObjectSpace(Frame.View.ObjectSpace),
                              };
      }
      else
      {
        objectSpaceToReturn = View.ObjectSpace;
      }

      return objectSpaceToReturn;
    }

    private bool ShowInNestedByApplicationModelSettings(ListView listView)
    {
      // True only for models with the Win list view extension whose style is PopupView.
      return listView.Model is IElrivioModelListViewWin modelListView && modelListView.OpenNewObjectStyle == OpenObjectStyle.PopupView;
    }

    private bool IsOneToOneAssociationPropertyEditor(Frame frame)
    {
      if (frame is NestedFrame nestedFrame)
      {
        var propertyEditor = nestedFrame.ViewItem as PropertyEditor;
        if (propertyEditor != null)
        {
          // Sources are checked in order: ElrivioMemberInfo, then the provider interface, then a
          // plain attribute lookup. The first available source decides the result.
          if (propertyEditor.MemberInfo is ElrivioMemberInfo elrivioMemberInfo)
          {
            return elrivioMemberInfo.OneToOneAssociationAttribute != null;
          }
          if (propertyEditor is IElrivioMemberInfoProvider elrivioMemberInfoProvider && elrivioMemberInfoProvider.ElrivioMemberInfo != null)
          {
            return elrivioMemberInfoProvider.ElrivioMemberInfo.OneToOneAssociationAttribute != null;
          }
          if (propertyEditor.MemberInfo != null)
          {
            return propertyEditor.MemberInfo.FindAttribute<OneToOneAssociationAttribute>() != null;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Uses the same three-step lookup as IsOneToOneAssociationPropertyEditor, but checks
    /// ManyToManyAliasAttribute.
    /// </summary>
    private bool IsManyToManyAssociation(Frame frame)
    {
      if (frame is NestedFrame nestedFrame)
      {
        var propertyEditor = nestedFrame.ViewItem as PropertyEditor;
        if (propertyEditor != null)
        {
          if (propertyEditor.MemberInfo is ElrivioMemberInfo elrivioMemberInfo)
          {
            return elrivioMemberInfo.ManyToManyAliasAttribute != null;
          }
          if (propertyEditor is IElrivioMemberInfoProvider elrivioMemberInfoProvider && elrivioMemberInfoProvider.ElrivioMemberInfo != null)
          {
            return elrivioMemberInfoProvider.ElrivioMemberInfo.ManyToManyAliasAttribute != null;
          }
          if (propertyEditor.MemberInfo != null)
          {
            return propertyEditor.MemberInfo.FindAttribute<ManyToManyAliasAttribute>() != null;
          }
        }
      }
      return false;
    }

    protected override void OnObjectCreating(CollectionSourceBase currentCollectionSource, ObjectCreatingEventArgs queryNewObjectArgs)
    {
      base.OnObjectCreating(currentCollectionSource, queryNewObjectArgs);

      if (queryNewObjectArgs.Cancel)
      {
        if (queryNewObjectArgs.DisposeObjectSpaceOnCancel)
        {
          // The view's own space is never disposed here; a separate space is disposed at once, and
          // clearing the flag records that.
          if (queryNewObjectArgs.ObjectSpace != View?.ObjectSpace)
          {
            queryNewObjectArgs.ObjectSpace.Dispose();
            queryNewObjectArgs.DisposeObjectSpaceOnCancel = false;
          }
        }

        return;
      }

      // Created only if no handler has already supplied an object.
      queryNewObjectArgs.NewObject ??= queryNewObjectArgs.ObjectSpace.CreateObject(queryNewObjectArgs.ObjectType);

      // In a lookup popup inside a nested frame, the new object is set on the parent detail view's
      // reference member. This happens only if that member is not a list and its type accepts the
      // new object's type.
      if (Frame is NestedFrame nestedFrame && Frame.Template is ILookupControlTemplate)
      {
        //
        // Assign the new object to the ObjectSpace context for the link action
        //
        if (queryNewObjectArgs.ObjectSpace is IElrivioNestedObjectSpace elrivioNestedObjectSpace &&
            elrivioNestedObjectSpace.ParentObjectSpace.Owner is DetailView detailview &&
            nestedFrame.ViewItem is PropertyEditor propertyEditor &&
            propertyEditor.MemberInfo != null &&
            !propertyEditor.MemberInfo.IsList &&
            propertyEditor.MemberInfo.MemberTypeInfo != null &&
            propertyEditor.MemberInfo.MemberTypeInfo.Type.IsAssignableFrom(queryNewObjectArgs.ObjectType))
        {
          // The detail view's object is first mapped into the nested space, so the assignment is
          // made on the nested space's copy.
          var detailviewObject = elrivioNestedObjectSpace.GetObject(detailview.CurrentObject);
          propertyEditor.MemberInfo.SetValue(detailviewObject, queryNewObjectArgs.NewObject);
        }
      }
    }

    protected override void OnObjectCreated(object newObject, IObjectSpace objectSpace)
    {
      base.OnObjectCreated(newObject, objectSpace);

      if (newObject is CustomProperty newCustomProperty && newCustomProperty.CustomPropertySchema is not null)
      {
        // A schema with JSON properties disabled forces the new property's type to Object.
        if (newCustomProperty.CustomPropertySchema.JsonPropertiesEnabled is false)
        {
          newCustomProperty.PropertyType = CustomPropertyType.Object;
          return;
        }
      }
    }
    #endregion
  }
}
#pragma warning restore DX9101 // Do not use obfuscation attribute
