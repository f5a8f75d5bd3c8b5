/*
 * Extends linking and unlinking of XafActionAccessRule objects when the master object is an
 * XafAction. The link view is filtered to rules whose TargetObjectType is null or is one of the
 * business model types the action applies to; when no filter can be built, it is filtered to
 * nothing. Linking also adds the master action to each selected rule's ActionsCollection, and
 * unlinking removes it. In both cases the rule's Actions string is rewritten from the ActionIds.
 * This sync runs after the base link and before the base unlink.
 */
#nullable enable
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using System.Collections;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
  /// <summary>
  ///   <para>A custom <see cref="LinkUnlinkController"/>.</para>
  /// </summary>
  /// <remarks>
  ///   <para>
  ///   Extended function: Adjusts the FilterCriteria of a view for the type of <see cref="XafActionAccessRule"/> based on the target object type
  ///   of the <see cref="XafAction"/> that is the master object.
  ///   </para>
  ///   <para>
  ///   Extended function: Keeps the actions of linked or unlinked <see cref="XafActionAccessRule"/>s in sync with the master <see cref="XafAction"/>.
  ///   </para>
  /// </remarks>
  public class ElrivioWinLinkUnlinkViewController : LinkUnlinkController, IElrivioController
  {
    protected override View CreateLinkView()
    {
      var linkView = base.CreateLinkView();
      // Only list views of access rules get the filter; other link views are returned unchanged.
      if (linkView?.ObjectTypeInfo?.Type == typeof(XafActionAccessRule))
      { 
        var linkListView = linkView as ListView;
        if (linkListView != null)
        {
          HanldeXafAccessRuleLinkView(linkListView);
        }
      }
      return linkView;
    }

    protected override void LinkObjects(IList selectedObjects)
    {
      base.LinkObjects(selectedObjects);
      if (View?.ObjectTypeInfo?.Type == typeof(XafActionAccessRule))
      {
        var actionWithAction = MasterObject as XafAction;
        if (actionWithAction != null)
        {
          foreach (var item in selectedObjects.OfType<XafActionAccessRule>())
          {
            item.ActionsCollection.Add(actionWithAction);
            // The storage string is rebuilt from the whole collection each time, so it mirrors
            // ActionsCollection after the add.
            item.Actions = ObjectInStringCollection.ToStorageValue(item.ActionsCollection.Select(x => x.ActionId));
          }
        }
      }
    }

    /// <summary>
    /// Exposes the protected LinkObjects, including the access-rule sync, to other callers.
    /// </summary>
    public void DoLinkObjects(IList selectedObjects)
    {
      LinkObjects(selectedObjects);
    }

    protected override void UnlinkObjects(IList selectedObjects)
    {
      if (View?.ObjectTypeInfo?.Type == typeof(XafActionAccessRule))
      {
        var actionWithAction = MasterObject as XafAction;
        if (actionWithAction != null)
        {
          foreach (var item in selectedObjects.OfType<XafActionAccessRule>())
          {
            item.ActionsCollection.Remove(actionWithAction);
            item.Actions = ObjectInStringCollection.ToStorageValue(item.ActionsCollection.Select(x => x.ActionId));
          }
        }
      }
      base.UnlinkObjects(selectedObjects);
    }

    private void HanldeXafAccessRuleLinkView(ListView listView)
    {
      var filter = TryGetCriteriaFromXafAction();
      if (filter != null)
      {
        listView.CollectionSource.Criteria["XafAction"] = filter;
      }
      else
      {
        // "1 = 0" matches no row, so without a usable filter the link list stays empty.
        listView.CollectionSource.Criteria["XafAction"] = CriteriaOperator.Parse("1 = 0");
      }
    }

    /// <summary>
    /// Returns null when the master is not an XafAction or no business model type matches. Returns
    /// "True" when the action has no known target type. Otherwise returns a criterion that allows a
    /// null TargetObjectType or a matching type.
    /// </summary>
    private CriteriaOperator? TryGetCriteriaFromXafAction()
    {
      if (MasterObject is XafAction xafAction)
      {
        var businessModelTypes = FindBusinessModelTypes(xafAction);
        if (businessModelTypes != null)
        {
          if (businessModelTypes.Length == 1)
          {
            // One type uses an equality test and several use an In test; two matching types, for
            // example, give "TargetObjectType is null or in both".
            return CriteriaOperator.Or(new NullOperator("TargetObjectType"),
                                       new BinaryOperator("TargetObjectType", businessModelTypes[0]));
          }
          else if (businessModelTypes.Length > 1)
          {
            return CriteriaOperator.Or(new NullOperator("TargetObjectType"),
                                       new InOperator("TargetObjectType", businessModelTypes));
          }
        }
        else
        {
          return CriteriaOperator.Parse("True");
        }
      }
      return null;
    }

    public static BusinessModelType[]? FindBusinessModelTypes(XafAction xafAction)
    {
      // The target type comes from the original action, falling back to its view controller's
      // TargetObjectType.
      var type = xafAction.OriginalAction?.TargetObjectType;
      if (type == null)
      {
        if (xafAction.OriginalAction?.Controller is ViewController viewController)
        {
          type = viewController.TargetObjectType;
        }
      }

      if (type == null)
      {
        return null;
      }

      // Keeps valid types whose system type is the target type or derives from it, so an action
      // aimed at a base class also covers its subclasses. No match yields an empty array, not
      // null.
      return BusinessModelType.GetAll()
                              .Where(x => x.IsValid && x.SystemType != null && type.IsAssignableFrom(x.SystemType))
                              .ToArray();
    }
  }
}
