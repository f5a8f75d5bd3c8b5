using System.ComponentModel;
using VELTETOR.Enterprise.Xaf.Code.Navigation;
using DevExpress.ExpressApp.DC;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling;
using DevExpress.ExpressApp.Model;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// Represents navigation search model.
/// </summary>
[DomainComponent]
[TypeId("857656da-af70-43f0-a316-4544a8f6e3b0")]
[RemoveXafView(RemoveViewType.ObjectView | RemoveViewType.DetailView | RemoveViewType.ListView)]
public class ViewSearch : ElrivioNotifyPropertyChangedObject
{
    /// <summary>
    /// Gets the caption.
    /// </summary>
    public string Caption { get; }

    /// <summary>
    /// Gets the view identifier.
    /// </summary>
    public string ViewId { get; }

    /// <summary>
    /// Gets the navigation item model.
    /// </summary>
    [Browsable(false)]
    public ElrivioNavigationItem NavigationItem { get; }

    /// <summary>
    /// Gets the XAF model list view.
    /// </summary>
    [Browsable(false)]
    public IModelListView ModelListView { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ViewSearch"/>.
    /// </summary>
    /// <param name="navigationItem">The navigation item.</param>
    public ViewSearch(ElrivioNavigationItem navigationItem)
    {
        // Model and ChoiceActionItem are checked up front because Model.View.Id is read below.
        // ModelListView stays null for this constructor.
        ElrivioArgumentException.ThrowIfNull(navigationItem, nameof(navigationItem));
        ElrivioArgumentException.ThrowIfNull(navigationItem.ChoiceActionItem, "navigationItem.ChoiceActionItem");
        ElrivioArgumentException.ThrowIfNull(navigationItem.Model, "navigationItem.Model");

        NavigationItem = navigationItem;
        ViewId = navigationItem.Model.View.Id;
        Caption = navigationItem.Model.Caption;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ViewSearch"/>.
    /// </summary>
    /// <param name="modelListView">The model list view.</param>
    public ViewSearch(IModelListView modelListView)
    {
        // NavigationItem stays null for this constructor. Exactly one of the two source members is
        // set.
        ElrivioArgumentException.ThrowIfNull(modelListView, nameof(modelListView));
        ModelListView = modelListView;
        ViewId = modelListView.Id;
        Caption = modelListView.Caption;
    }
}
