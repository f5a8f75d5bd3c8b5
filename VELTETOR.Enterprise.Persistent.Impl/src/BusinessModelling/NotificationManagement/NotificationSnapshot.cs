using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Caching;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement;

/// <summary>
/// Holds what one save collected for each notification template. Every collection is created
/// lazily, so an untouched snapshot allocates nothing. The dictionary keys are
/// CachedNotificationTemplate instances, which do not override equality, so they are matched by
/// reference.
/// </summary>
internal sealed class NotificationSnapshot
{
#region Related to the Change / Delete

    /// <summary>
    /// objects for which the change / delete event should be triggered
    /// </summary>
    private Dictionary<CachedNotificationTemplate, HashSet<INotificationSupported>> objectsToDelete;

    /// <summary>
    /// Reading this never creates the dictionary. Check it before touching ObjectsToDelete so an
    /// empty snapshot stays unallocated.
    /// </summary>
    public bool HasObjectsToDelete => objectsToDelete is { Count: > 0 };

    /// <summary>
    /// The first read creates an empty dictionary, so callers can add to it without a null check.
    /// </summary>
    public Dictionary<CachedNotificationTemplate, HashSet<INotificationSupported>> ObjectsToDelete => objectsToDelete ??= [];

    /// <summary>
    /// Before Change / Delete object state
    /// </summary>
    private Dictionary<CachedNotificationTemplate, HashSet<INotificationSupported>> objectsToChange;

    /// <summary>
    /// Reading this never creates the dictionary, unlike ObjectsToChange.
    /// </summary>
    public bool HasObjectsToChange => objectsToChange is { Count: > 0 };

    /// <summary>
    /// The first read creates the dictionary. The HashSet values keep an object from being listed
    /// twice under one template.
    /// </summary>
    public Dictionary<CachedNotificationTemplate, HashSet<INotificationSupported>> ObjectsToChange => objectsToChange ??= [];

#endregion

#region Related to the Create

    /// <summary>
    /// Objects for which the create event should be triggered, grouped by template.
    /// </summary>
    private Dictionary<CachedNotificationTemplate, HashSet<INotificationSupported>> objectsToCreate;

    public Dictionary<CachedNotificationTemplate, HashSet<INotificationSupported>> ObjectsToCreate => objectsToCreate ??= [];

    /// <summary>
    /// Reading this never creates the dictionary, unlike ObjectsToCreate.
    /// </summary>
    public bool HasObjectsToCreate => objectsToCreate is { Count: > 0 };
#endregion

#region Documents Related

    /// <summary>
    /// When document links are removed, this variable holds the Documents before deletions
    /// </summary>
    private Dictionary<CachedNotificationTemplate, List<DocumentLinkCollection>> removedDocuments;
    
    /// <summary>
    /// Reading this never creates the dictionary, unlike RemovedDocuments.
    /// </summary>
    public bool HasRemovedDocuments => removedDocuments is { Count: > 0 };
    
    /// <summary>
    /// A list is used rather than a set, so the same target object can appear in several entries.
    /// </summary>
    public Dictionary<CachedNotificationTemplate, List<DocumentLinkCollection>> RemovedDocuments => removedDocuments ??= new Dictionary<CachedNotificationTemplate, List<DocumentLinkCollection>>();
    
    /// <summary>
    /// When document links are added, this variable holds the Documents after additions
    /// </summary>
    private Dictionary<CachedNotificationTemplate, List<DocumentLinkCollection>> addedDocuments;

    /// <summary>
    /// Reading this never creates the dictionary, unlike AddedDocuments.
    /// </summary>
    public bool HasAddedDocuments => addedDocuments is { Count: > 0 };
    
    public Dictionary<CachedNotificationTemplate, List<DocumentLinkCollection>> AddedDocuments => addedDocuments ??= new Dictionary<CachedNotificationTemplate, List<DocumentLinkCollection>>();
#endregion

#region Comments Related

    /// <summary>
    /// When comment are removed, this variable holds the comments before deletions
    /// </summary>
    private Dictionary<CachedNotificationTemplate, List<CommentAssignationCollection>> removedComments;

    /// <summary>
    /// Reading this never creates the dictionary, unlike RemovedComments.
    /// </summary>
    public bool HasRemovedComments => removedComments is { Count: > 0 };

    public Dictionary<CachedNotificationTemplate, List<CommentAssignationCollection>> RemovedComments => removedComments ??= new Dictionary<CachedNotificationTemplate, List<CommentAssignationCollection>>();

    /// <summary>
    /// Comments that were changed, grouped by template.
    /// </summary>
    private Dictionary<CachedNotificationTemplate, List<CommentAssignationCollection>> changedComments;

    /// <summary>
    /// Reading this never creates the dictionary, unlike ChangedComments.
    /// </summary>
    public bool HasChangedComments => changedComments is { Count: > 0 };

    public Dictionary<CachedNotificationTemplate, List<CommentAssignationCollection>> ChangedComments => changedComments ??= new Dictionary<CachedNotificationTemplate, List<CommentAssignationCollection>>();


    /// <summary>
    /// When comments are added, this variable holds the comments after additions 
    /// </summary>
    private Dictionary<CachedNotificationTemplate, List<CommentAssignationCollection>> addedComments;
    /// <summary>
    /// Reading this never creates the dictionary, unlike AddedComments.
    /// </summary>
    public bool HasAddedComments => addedComments is { Count: > 0 };

    public Dictionary<CachedNotificationTemplate, List<CommentAssignationCollection>> AddedComments => addedComments ??= new Dictionary<CachedNotificationTemplate, List<CommentAssignationCollection>>();
#endregion
}
