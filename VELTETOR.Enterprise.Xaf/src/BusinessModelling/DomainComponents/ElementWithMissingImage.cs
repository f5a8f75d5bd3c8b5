using System;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.BusinessObjects;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// Represents an item (such as an action, object, or enum class) for which the related image is missing
/// in the Xaf Application Core domain model.
/// </summary>
[DomainComponent]
[TypeId("78fd6de7-0d6b-4afd-9806-cb6fa534d949")]
[RemoveXafView(RemoveViewType.ObjectView | RemoveViewType.DetailView | RemoveViewType.ListView)]
public class ElementWithMissingImage : BaseNonPersistentClass
{
    public ElementWithMissingImage(Session session) : base(session) { }

    /// <summary>
    /// Gets the type of the item with the missing image.
    /// </summary>
    public ElementWithMissingImageType Type { get; private set; }

    /// <summary>
    /// Gets an identification of the item.
    /// </summary>
    public string? Identification { get; private set; }

    /// <summary>
    /// Gets the name of the image which is missing.
    /// </summary>
    public string? ImageName { get; private set; }

    /// <summary>
    /// Gets the namespace or controller name where the item is located.
    /// </summary>
    public string? Space { get; private set; }

    /// <summary>
    /// Gets the source - <see cref="ImageSource.ESENT"/> or <see cref="ImageSource.Project"/>.
    /// </summary>
    public ImageSource Source => Space?.Contains("VELTETOR.Enterprise") == true
        ? ImageSource.ESENT
        : ImageSource.Project;

    /// <summary>
    /// Builds an entry for an action whose image is missing. Space is the controller name, so it is
    /// null when the action has no controller, and Source then falls back to Project.
    /// </summary>
    public static ElementWithMissingImage Create(IElrivioSession session, DevExpress.ExpressApp.Model.IModelAction action, string imageName)
    {
        return new ElementWithMissingImage(session.Session)
        {
            Type = ElementWithMissingImageType.Action,
            Identification = action.Id,
            ImageName = imageName,
            Space = action.Controller?.Name
        };
    }

    /// <summary>
    /// Builds an entry for a business object class. Identification is the short type name and Space
    /// is its namespace, which decides Source.
    /// </summary>
    public static ElementWithMissingImage Create(IElrivioSession session, DevExpress.ExpressApp.Model.IModelClass modelClass, string imageName)
    {
        return new ElementWithMissingImage(session.Session)
        {
            Type = ElementWithMissingImageType.BusinessObject,
            Identification = modelClass.TypeInfo.Type.Name ?? "",
            ImageName = imageName,
            Space = modelClass.TypeInfo.Type.Namespace,
        };
    }

    /// <summary>
    /// Builds an entry for one enum field. For example, enum type Priority with field High gives
    /// the Identification "Priority.High".
    /// </summary>
    public static ElementWithMissingImage Create(IElrivioSession session, Type enumType, string fieldName, string imageName)
    {
        return new ElementWithMissingImage(session.Session)
        {
            Type = ElementWithMissingImageType.Enum,
            Identification = enumType.Name + "." + fieldName,
            ImageName = imageName,
            Space = enumType.Namespace
        };
    }
}
