/*
 * Turns committed object changes into stored notification patterns, and later expands those
 * patterns into per-recipient emails and application notifications. A static cache of enabled
 * triggered templates is shared by all threads and guarded by _lock. It is reloaded from the
 * database once it is older than ten minutes, and a per-type memo holds the templates that apply
 * to a type and its base types. HandleNotifications walks a commit snapshot's deleted and saved
 * objects, matches them against template events and criteria, collects the hits in a
 * NotificationSnapshot, and has CreateNotificationPatterns render them through one shared
 * PersistentTemplateRenderer. Static entry points create patterns on demand for a single object, a
 * template code, an anonymous object or a scheduled template's query.
 * ProcessPendingNotificationPatternsAsync pages through unprocessed patterns, resolves recipients
 * and group members, creates the outgoing items and stamps each pattern as processed.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Caching;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Globalization;
using VELTETOR.Enterprise.Xpo.Services;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
public class NotificationManager : INotificationService
{
  #region Notification lifetime
  /// <summary>
  /// Raised by GetExtraSubscribersFromType after the built-in watchers entry has been added, and
  /// only when the args resolve a target type. Handlers add their own subscriber codes to the args.
  /// The event is static, so a handler stays attached for every template and every instance of this
  /// class.
  /// </summary>
  public static event EventHandler<CustomizeNotificationSubscribersArgs>? CustomizeSubscribers;

  /// <summary>
  /// These event codes are what templates list in NotificationEvents. CreateNotificationPatterns
  /// passes them to the renderer, and NoticficationCodes maps each one to a localized display text.
  /// </summary>
  public const string COMMIT_TRIGGER_CREATE_CODE = "CREATE";
  public const string COMMIT_TRIGGER_CHANGE_CODE = "CHANGE";
  public const string COMMIT_TRIGGER_DELETE_CODE = "DELETE";
  public const string COMMIT_TRIGGER_ADD_DOCUMENT_CODE = "ADD_DOCUMENT";
  public const string COMMIT_TRIGGER_REMOVE_DOCUMENT_CODE = "REMOVE_DOCUMENT";
  public const string COMMIT_TRIGGER_ADD_COMMENT_CODE = "ADD_COMMENT";
  public const string COMMIT_TRIGGER_CHANGE_COMMENT_CODE = "CHANGE_COMMENT";
  public const string COMMIT_TRIGGER_REMOVE_COMMENT_CODE = "REMOVE_COMMENT";

  /// <summary>
  /// GetExtraSubscribersFromType offers this subscriber code for any template whose target type
  /// implements IWatchersSupported.
  /// </summary>
  public const string WATCHERS_CODE = "Watchers";

  public static bool IsNotificationSystemEnabled { get; private set; }

  /// <summary>
  /// This is the full template cache, shared by all instances and threads. RefreshNotificationCache
  /// fills it, UpdateNotificationCache patches one entry, and the per-type memo below is derived
  /// from it, so every change to this list also clears that memo.
  /// </summary>
  private static List<CachedNotificationTemplate> AllCachedNotificationTemplatesInternal { get; } = new();
  /// <summary>
  /// Maps a requested object type to the cached templates whose ObjectType is that type or one of
  /// its base types. Entries are built lazily by GetCachedTemplates and all of them are dropped
  /// whenever the underlying list changes.
  /// </summary>
  private static Dictionary<Type, CachedNotificationTemplate[]> CachedTemplatesInDictionaryByType { get; } = new();
  /// <summary>
  /// Guards both cache collections. The expiry checks in the two getters and the per-type lookup
  /// all take this lock before touching the collections.
  /// </summary>
  private static readonly object _lock = new();
  /// <summary>
  /// Records when the last full reload finished. A null value forces a reload on the next read, and
  /// so does a value more than ten minutes old.
  /// </summary>
  static DateTime? LoadingCacheDate { get; set; } = null;

  /// <summary>
  /// The expression body resolves the logger again on every access rather than storing it in a
  /// field.
  /// </summary>
  private static ILogger _logger => ElrivioLogger.Get<NotificationManager>();

  /// <summary>
  /// When true, the catch blocks in this class rethrow the error wrapped in an
  /// InvalidOperationException. When false, they only log it and carry on, so callers see no
  /// failure.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static bool ThrowExceptions { get; set; } = false;

  /// <summary>
  /// Uses double-checked expiry. The outer test avoids taking the lock while the cache is fresh,
  /// and the inner test stops a second waiting thread from reloading again. Example: if the last
  /// load finished at 10:00, a call at 10:05 reads the count directly, while a call at 10:11
  /// reloads first. HandleNotifications uses a count of zero to skip all work.
  /// </summary>
  static int GetCachedTemplateCount(IElrivioSession session)
  {
    if (LoadingCacheDate == null || LoadingCacheDate.Value < DateTime.Now.AddMinutes(-10))
    {
      lock (_lock)
      {
        if (LoadingCacheDate == null || LoadingCacheDate.Value < DateTime.Now.AddMinutes(-10))
        {
          RefreshNotificationCache(session);
        }
      }
    }
    return AllCachedNotificationTemplatesInternal.Count;
  }
  /// <summary>
  /// Applies the same ten-minute expiry as GetCachedTemplateCount, then answers from the per-type
  /// memo under the lock. On a miss, it filters the full list by IsAssignableFrom. Example: a
  /// template for a base type Task matches a request for a derived type SubTask, but a template for
  /// SubTask does not match a request for Task. The same array instance is returned to every caller
  /// for that type until the memo is cleared.
  /// </summary>
  static CachedNotificationTemplate[] GetCachedTemplates(IElrivioSession session, Type notificationObjectType)
  {
    if (LoadingCacheDate == null || LoadingCacheDate.Value < DateTime.Now.AddMinutes(-10))
    {
      lock (_lock)
      {
        if (LoadingCacheDate == null || LoadingCacheDate.Value < DateTime.Now.AddMinutes(-10))
        {
          RefreshNotificationCache(session);
        }
      }
    }

    CachedNotificationTemplate[] templates;
    {
      lock (_lock)
      {
        if (!CachedTemplatesInDictionaryByType.TryGetValue(notificationObjectType, out templates))
        {
          templates = AllCachedNotificationTemplatesInternal.Where(x => x.ObjectType != null && x.ObjectType.SystemType.IsAssignableFrom(notificationObjectType)).ToArray();
          CachedTemplatesInDictionaryByType[notificationObjectType] = templates;
        }
      }
    }
    return templates;
  }

  /// <summary>
  /// Clears both collections and loads the enabled templates that have at least one channel flag, a
  /// non-empty event list and an object type, projecting each into a CachedNotificationTemplate.
  /// Header and Footer come from the linked NotificationTemplateHeader. The two getters call this
  /// inside _lock.
  /// </summary>
  public static void RefreshNotificationCache(IElrivioSession session)
  {
    AllCachedNotificationTemplatesInternal.Clear();
    CachedTemplatesInDictionaryByType.Clear();
    var templatesInDb = session.Query<TriggeredNotificationTemplate>()
        .Where(x => x.IsEnabled && (x.IsApplicationNotification || x.IsEmailNotification || (x.IsSmsNotification || x.IsPushNotification)) && !string.IsNullOrEmpty(x.NotificationEvents) && x.NotificationObjectType != null)
        .Select(x => new CachedNotificationTemplate
        {
          Id = x.Id,
          ObjectType = x.NotificationObjectType,
          AllPropertiesNotified = x.AllPropertiesNotified,
          EventCodes = x.NotificationEvents,
          Properties = x.Properties,
          Name = x.Name,
          EmailBody = x.EmailBody,
          EmailSubject = x.EmailSubject,
          NotificationSubject = x.NotificationSubject,
          NotificationBody = x.NotificationBody,
          NotificationAlertBody = x.NotificationAlertBody,
          Criteria = x.Criteria,
          IsApplicationNotification = x.IsApplicationNotification,
          IsEmailNotification = x.IsEmailNotification,
          Subscribers = x.Subscribers,
          Footer = x.NotificationTemplateHeader.Footer,
          Header = x.NotificationTemplateHeader.Header,
          IsEmailInHtml = x.IsEmailInHtml,
          IsNotificationInHtml = x.IsNotificationInHtml,
          IsEmailGenerated = x.IsEmailContentGenerated,
          IsNotificationGenerated = x.IsNotificationContentGenerated,
          Recipients = x.RecipientsString
        });
    // Enumerating the query here is what runs it. Templates whose ObjectType is null or not valid
    // are skipped, so they never match any object type.
    foreach (CachedNotificationTemplate template in templatesInDb)
    {
      if (template.ObjectType?.IsValid ?? false)
      {
        AllCachedNotificationTemplatesInternal.Add(template);
      }
    }
    // The stamp is written only after loading succeeds. If the query throws, the collections are
    // already empty and the date is unchanged, so the next read tries to reload again.
    LoadingCacheDate = DateTime.Now;
  }

  /// <summary>
  /// Replaces a single template in the cache by Id without a full reload.
  /// ConvertToCachedObjectIfEnabled is expected to return null for a template that should not be
  /// cached, so such a template is simply removed. A null argument changes nothing. The lock covers
  /// the whole if statement that follows. LoadingCacheDate is left untouched, so the regular
  /// ten-minute reload still happens.
  /// </summary>
  public static void UpdateNotificationCache(TriggeredNotificationTemplate? template)
  {
    lock (_lock)
    if (template != null)
    {
      // removing
      CachedNotificationTemplate? templateFromCache = AllCachedNotificationTemplatesInternal.FirstOrDefault(x => x.Id == template.Id);
      if (templateFromCache != null)
      {
        AllCachedNotificationTemplatesInternal.Remove(templateFromCache);
      }
      templateFromCache = template.ConvertToCachedObjectIfEnabled();
      if (templateFromCache != null)
      {
        AllCachedNotificationTemplatesInternal.Add(templateFromCache);
      }

      // clear CachedTemplatesInDictionaryByType
      CachedTemplatesInDictionaryByType.Clear();
    }
  }

  /// <summary>
  /// Setting the date to null, rather than only emptying the lists, makes the next
  /// GetCachedTemplates or GetCachedTemplateCount call reload from the database.
  /// </summary>
  public static void ClearNotificationCache()
  {
    lock (_lock)
    {
      AllCachedNotificationTemplatesInternal.Clear();
      CachedTemplatesInDictionaryByType.Clear();
      LoadingCacheDate = null;
    }
  }

  /// <summary>
  /// Called with a commit's snapshot. It gathers delete-phase hits (removed documents, removed
  /// comments, deleted objects) and then save-phase hits (added documents, added and changed
  /// comments, created objects, changed objects including owners of changed info extenders) into
  /// one NotificationSnapshot, then renders them. Any failure is logged and rethrown only when
  /// ThrowExceptions is set.
  /// </summary>
  public void HandleNotifications(SessionSnapshot sessionSnapshot)
  {
    try
    {
      // Checking the count also triggers a cache reload when the cache is stale. With no templates
      // at all, nothing in the snapshot can match, so the method returns at once.
      if (GetCachedTemplateCount(sessionSnapshot.ElrivioUnitOfWork) == 0)
      {
        return;
      }

      // Switches the thread to the global language and region so that rendered texts do not depend
      // on the committing user's culture. The finally block switches back.
      GlobalizationManager.ReloadThreadCultureFromGlobalLanguageAndRegion();

      var notificationSnapshot = new NotificationSnapshot();

      // These hold the current snapshot entry's DocumentLinks and Comments, grouped first by the
      // owner's class type and then by owner.
      Dictionary<Type, Dictionary<IDocumentsSupported, List<DocumentLink>>>? documentLinksByOwnerType = null;
      Dictionary<Type, Dictionary<ICommentsSupported, List<Comment>>>? commentsByOwnerType = null;

      #region Sort documents and comments per type and owner

      if (sessionSnapshot.PersistentObjectsToDelete.Count > 0)
      {
        #region PersistentObjectsToDelete - documents and comments
        // Only entries that contain objects and whose type is flagged as notification relevant are
        // considered at all.
        foreach (var item in sessionSnapshot.PersistentObjectsToDelete.Where(x => x.Value.Count > 0 && x.Value.TypeInfo.IsNotificationRelevant))
        {
          // Every DocumentLink entry in the snapshot is grouped by owner type and owner.
          if (typeof(DocumentLink).IsAssignableFrom(item.Key))
          {
            // A fresh dictionary is created for each DocumentLink entry, so the links of each
            // entry are grouped and matched separately. This block has no continue, so the entry
            // also reaches the delete-event handling further down.
            documentLinksByOwnerType = new Dictionary<Type, Dictionary<IDocumentsSupported, List<DocumentLink>>>();
            foreach (var link in item.Value.Cast<DocumentLink>())
            {
              IDocumentsSupported? owner = null;
              // A link that has already been detached has no current owner. In that case, the old
              // value of its owner property change is used instead. Links for which neither yields
              // an owner are dropped.
              IDocumentsSupported? documentOwner = link.GetOwner();
              if (documentOwner != null)
              {
                owner = documentOwner;
              }
              else
              {
                if (link.IsPropertyChanged(link.GetOwnerPropertyName(), out var ownerPropertyChange))
                {
                  owner = ownerPropertyChange.OldValue as IDocumentsSupported;
                }
              }
              if (owner != null)
              {
                if (!documentLinksByOwnerType.TryGetValue(owner.ClassInfo.ClassType, out var ownerTypeDictionary))
                {
                  ownerTypeDictionary = new Dictionary<IDocumentsSupported, List<DocumentLink>>();
                  documentLinksByOwnerType[owner.ClassInfo.ClassType] = ownerTypeDictionary;
                }
                if (!ownerTypeDictionary.TryGetValue(owner, out var linksForOwner))
                {
                  linksForOwner = new List<DocumentLink>();
                  ownerTypeDictionary[owner] = linksForOwner;
                }
                linksForOwner.Add(link);
              }
            }
            // processing documents
            foreach (var r in documentLinksByOwnerType)
            {
              // The owner's type must itself be notification relevant, and only templates for that
              // type or its base types that listen for document removal are used.
              var ownerType = XpoCache.FindTypeInfo(r.Key);
              if (ownerType.IsNotificationRelevant)
              {
                var templates = GetCachedTemplates(sessionSnapshot.ElrivioUnitOfWork, r.Key)?.Where(x => x.IsRemoveDocumentEvent).ToArray();
                if (templates != null && templates.Length > 0)
                {
                  foreach (var myItem in r.Value)
                  {
                    if (myItem.Key is INotificationSupported target)
                    {
                      foreach (var template in templates)
                      {
                        // A template without criteria applies to every owner. Each matching
                        // template gets one DocumentLinkCollection per owner holding all of that
                        // owner's links. Example: three links removed from one owner with two
                        // matching templates produce two collections of three links each.
                        var filter = template.FindCriteriaOperator(sessionSnapshot.ElrivioUnitOfWork.UnitOfWork);
                        if (filter is null || target.Fit(filter))
                        {
                          if (!notificationSnapshot.RemovedDocuments.TryGetValue(template, out var collection))
                          {
                            collection = new List<DocumentLinkCollection>();
                            notificationSnapshot.RemovedDocuments[template] = collection;
                          }
                          var link = new DocumentLinkCollection(target);
                          link.Assignations.AddRange(myItem.Value);
                          collection.Add(link);
                        }
                      }
                    }
                  }
                }
              }
            }
          }

          // Only the first Comment entry per phase is grouped. The
          // continue after it stops comments from also being treated as deleted records.
          if (commentsByOwnerType == null && typeof(Comment).IsAssignableFrom(item.Key))
          {
            // Owners are resolved as for document links. When the current owner is null, the old
            // value of the owner property change is used, and comments without any owner are
            // dropped.
            commentsByOwnerType = new Dictionary<Type, Dictionary<ICommentsSupported, List<Comment>>>();
            foreach (var comment in item.Value.Cast<Comment>())
            {
              ICommentsSupported? owner = comment.GetOwner();
              if (owner == null && comment.IsPropertyChanged(comment.GetOwnerPropertyName(), out var change))
              {
                owner = change.OldValue as ICommentsSupported;
              }
              if (owner != null)
              {
                if (!commentsByOwnerType.TryGetValue(owner.ClassInfo.ClassType, out var ownerTypeDictionary))
                {
                  ownerTypeDictionary = new Dictionary<ICommentsSupported, List<Comment>>(2);
                  commentsByOwnerType[owner.ClassInfo.ClassType] = ownerTypeDictionary;
                }
                if (!ownerTypeDictionary.TryGetValue(owner, out var comments))
                {
                  comments = new List<Comment>(2);
                  ownerTypeDictionary[owner] = comments;
                }
                comments.Add(comment);
              }
            }
            // processing comments
            foreach (var r in commentsByOwnerType)
            {
              var ownerType = XpoCache.FindTypeInfo(r.Key);
              if (ownerType.IsNotificationRelevant)
              {
                // Only templates that listen for comment removal are used. Each matching template
                // gets one CommentAssignationCollection per owner holding all of that owner's
                // removed comments.
                var templates = GetCachedTemplates(sessionSnapshot.ElrivioUnitOfWork, r.Key)?.Where(x => x.IsRemoveCommentEvent).ToArray();
                if (templates != null && templates.Length > 0)
                {
                  foreach (var myItem in r.Value)
                  {
                    if (myItem.Key is INotificationSupported target)
                    {
                      foreach (var template in templates)
                      {
                        var criteria = template.FindCriteriaOperator(sessionSnapshot.ElrivioUnitOfWork.UnitOfWork);
                        if (criteria is null || target.Fit(criteria))
                        {
                          if (!notificationSnapshot.RemovedComments.TryGetValue(template, out var items))
                          {
                            items = new List<CommentAssignationCollection>();
                            notificationSnapshot.RemovedComments[template] = items;
                          }
                          var assignation = new CommentAssignationCollection(target, myItem.Value);
                          items.Add(assignation);
                        }
                      }
                    }
                  }
                }
              }
            }
            continue;
          }

          // Info-extender types are skipped here, so deleting an extender record never fires
          // delete templates.
          if (!item.Value.TypeInfo.IsInfoExtender)
          {
            #region Handle Deleted events
            // Delete templates of the entry's type and its base types are used. Criteria are
            // resolved once per template and then tested against each deleted object. Because the
            // targets go into a HashSet, the same object is recorded only once per template.
            foreach (var template in GetCachedTemplates(sessionSnapshot.ElrivioUnitOfWork, item.Key).Where(x => x.IsDeleteEvent))
            {
              var criteria = template.FindCriteriaOperator(sessionSnapshot.ElrivioUnitOfWork.UnitOfWork);
              foreach (var deletedObject in item.Value)
              {
                if (criteria is null || deletedObject.Fit(criteria))
                {
                  if (deletedObject is INotificationSupported target)
                  {
                    if (!notificationSnapshot.ObjectsToDelete.TryGetValue(template, out var deletedObjects))
                    {
                      deletedObjects = new HashSet<INotificationSupported>();
                      notificationSnapshot.ObjectsToDelete[template] = deletedObjects;
                    }
                    deletedObjects.Add(target);
                  }
                }
              }
            }
            #endregion
          }
        }
        #endregion

        // The grouping state is reset so that the save phase does not see the delete phase's
        // dictionaries.
        documentLinksByOwnerType = null;
        commentsByOwnerType = null;
      }
      if (sessionSnapshot.PersistentObjectsToSave.Count > 0)
      {
        documentLinksByOwnerType = null;
        commentsByOwnerType = null;
        // Collects existing objects that were saved, keyed by type, so that change templates can
        // be evaluated once per type after all entries have been walked. Owners of changed info
        // extenders are added to this collection as well.
        var modifiedObjectsForNotifications = new Dictionary<Type, PersistentObjectCollection>();

        #region PersistentObjectsToSave - documents and comments
        foreach (var item in sessionSnapshot.PersistentObjectsToSave.Where(x => x.Value.Count > 0 && x.Value.TypeInfo.IsNotificationRelevant))
        {
          if (typeof(DocumentLink).IsAssignableFrom(item.Key))
          {
            // Every saved link in the entry counts as added for the add-document templates. No
            // IsNewObject check is made at this point.
            documentLinksByOwnerType = new Dictionary<Type, Dictionary<IDocumentsSupported, List<DocumentLink>>>();
            foreach (var link in item.Value.Cast<DocumentLink>())
            {
              IDocumentsSupported? owner = null;
              IDocumentsSupported? documentOwner = link.GetOwner();
              if (documentOwner != null)
              {
                owner = documentOwner;
              }
              else
              {
                if (link.IsPropertyChanged(link.GetOwnerPropertyName(), out var ownerPropertyChange))
                {
                  owner = ownerPropertyChange.OldValue as IDocumentsSupported;
                }
              }
              if (owner != null)
              {
                if (!documentLinksByOwnerType.TryGetValue(owner.ClassInfo.ClassType, out var ownerTypeDictionary))
                {
                  ownerTypeDictionary = new Dictionary<IDocumentsSupported, List<DocumentLink>>();
                  documentLinksByOwnerType[owner.ClassInfo.ClassType] = ownerTypeDictionary;
                }
                if (!ownerTypeDictionary.TryGetValue(owner, out var linksForOwner))
                {
                  linksForOwner = new List<DocumentLink>();
                  ownerTypeDictionary[owner] = linksForOwner;
                }
                linksForOwner.Add(link);
              }
            }
            // processing documents
            foreach (var r in documentLinksByOwnerType)
            {
              var ownerType = XpoCache.FindTypeInfo(r.Key);
              if (ownerType.IsNotificationRelevant)
              {
                // Only templates that listen for added documents are used here. Matching works as
                // in the delete phase, with one collection per owner and template.
                var templates = GetCachedTemplates(sessionSnapshot.ElrivioUnitOfWork, r.Key)?.Where(x => x.IsAddDocumentEvent).ToArray();
                if (templates != null && templates.Length > 0)
                {
                  foreach (var myItem in r.Value)
                  {
                    if (myItem.Key is INotificationSupported target)
                    {
                      foreach (var template in templates)
                      {
                        var filter = template.FindCriteriaOperator(sessionSnapshot.ElrivioUnitOfWork.UnitOfWork);
                        if (filter is null || target.Fit(filter))
                        {
                          if (!notificationSnapshot.AddedDocuments.TryGetValue(template, out var collection))
                          {
                            collection = new List<DocumentLinkCollection>();
                            notificationSnapshot.AddedDocuments[template] = collection;
                          }
                          var link = new DocumentLinkCollection(target);
                          link.Assignations.AddRange(myItem.Value);
                          collection.Add(link);
                        }
                      }
                    }
                  }
                }
              }
            }
          }

          if (commentsByOwnerType == null && typeof(Comment).IsAssignableFrom(item.Key))
          {
            commentsByOwnerType = new Dictionary<Type, Dictionary<ICommentsSupported, List<Comment>>>();
            foreach (var comment in item.Value.Cast<Comment>())
            {
              ICommentsSupported? owner = comment.GetOwner();
              if (owner == null && comment.IsPropertyChanged(comment.GetOwnerPropertyName(), out var change))
              {
                owner = change.OldValue as ICommentsSupported;
              }
              if (owner != null)
              {
                if (!commentsByOwnerType.TryGetValue(owner.ClassInfo.ClassType, out var ownerTypeDictionary))
                {
                  ownerTypeDictionary = new Dictionary<ICommentsSupported, List<Comment>>(2);
                  commentsByOwnerType[owner.ClassInfo.ClassType] = ownerTypeDictionary;
                }
                if (!ownerTypeDictionary.TryGetValue(owner, out var comments))
                {
                  comments = new List<Comment>(2);
                  ownerTypeDictionary[owner] = comments;
                }
                comments.Add(comment);
              }
            }
            // processing comments
            foreach (var r in commentsByOwnerType)
            {
              var ownerType = XpoCache.FindTypeInfo(r.Key);
              if (ownerType.IsNotificationRelevant)
              {
                // Both template sets are fetched up front. An owner is examined if either an
                // add-comment or a change-comment template exists for its type.
                var templates = GetCachedTemplates(sessionSnapshot.ElrivioUnitOfWork, r.Key)?.Where(x => x.IsAddCommentEvent).ToArray();
                var templatesOnChange = GetCachedTemplates(sessionSnapshot.ElrivioUnitOfWork, r.Key)?.Where(x => x.IsChangeCommentEvent).ToArray();
                if ((templates != null && templates.Length > 0) || (templatesOnChange != null && templatesOnChange.Length > 0))
                {
                  // resolve what has changed: Add / Change comment
                  foreach (var myItem in r.Value)
                  {
                    if (myItem.Key is INotificationSupported target)
                    {
                      // handle news
                      List<Comment> newComments = new List<Comment>();
                      List<Comment> changedComments = new List<Comment>();
                      foreach (var comment in myItem.Value)
                      {
                        // New comments are separated from edited ones. Example: an owner with two
                        // new comments and one edited comment gets a collection of two in
                        // AddedComments and a collection of one in ChangedComments, for each
                        // template whose criteria fit.
                        if (comment.IsNewObject)
                        {
                          newComments.Add(comment);
                        }
                        else
                        {
                          changedComments.Add(comment);
                        }
                      }

                      // add
                      if (newComments.Count > 0 && templates != null)
                      {
                        foreach (var template in templates)
                        {
                          var filter = template.FindCriteriaOperator(sessionSnapshot.ElrivioUnitOfWork.UnitOfWork);
                          if (filter is null || target.Fit(filter))
                          {
                            if (!notificationSnapshot.AddedComments.TryGetValue(template, out var items))
                            {
                              items = new List<CommentAssignationCollection>();
                              notificationSnapshot.AddedComments[template] = items;
                            }
                            // The same newComments list instance goes into every matching
                            // template's collection for this owner.
                            var assignation = new CommentAssignationCollection(target, newComments);
                            items.Add(assignation);
                          }
                        }
                      }

                      // change
                      if (changedComments.Count > 0 && templatesOnChange != null)
                      {
                        foreach (var template in templatesOnChange)
                        {
                          var filter = template.FindCriteriaOperator(sessionSnapshot.ElrivioUnitOfWork.UnitOfWork);
                          if (filter is null || target.Fit(filter))
                          {
                            if (!notificationSnapshot.ChangedComments.TryGetValue(template, out var items))
                            {
                              items = new List<CommentAssignationCollection>();
                              notificationSnapshot.ChangedComments[template] = items;
                            }
                            var assignation = new CommentAssignationCollection(target, changedComments);
                            items.Add(assignation);
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
            // The continue stops Comment entries from also being treated as created or changed
            // records of their own.
            continue;
          }
          if (!item.Value.TypeInfo.IsInfoExtender)
          {
            #region Handle Deleted-, Added-, ModifiedEvents
            // Templates for the entry's type and its base types. Create templates are matched
            // right away, while non-new objects are only queued for the change pass when some
            // template listens for changes.
            var templates = GetCachedTemplates(sessionSnapshot.ElrivioUnitOfWork, item.Key); // get templates for all subclasses
            if (templates != null)
            {
              var createTemplates = templates.Where(x => x.IsCreateEvent).ToArray();
              bool hasChangeTemplates = templates.Any(x => x.IsChangeEvent);
              foreach (var persistentObject in item.Value)
              {
                // New objects are matched against create templates immediately. Existing objects
                // go to modifiedObjectsForNotifications, and their property changes are checked
                // only in the later change pass.
                if (persistentObject.IsNewObject)
                {
                  if (createTemplates.Length > 0)
                  {
                    foreach (var template in createTemplates)
                    {
                      var criteria = template.FindCriteriaOperator(sessionSnapshot.ElrivioUnitOfWork.UnitOfWork);
                      if (criteria is null || persistentObject.Fit(criteria))
                      {
                        if (persistentObject is INotificationSupported target)
                        {
                          if (!notificationSnapshot.ObjectsToCreate.TryGetValue(template, out var createdObjects))
                          {
                            createdObjects = new HashSet<INotificationSupported>();
                            notificationSnapshot.ObjectsToCreate[template] = createdObjects;
                          }
                          createdObjects.Add(target);
                        }
                      }
                    }
                  }
                }
                else if (hasChangeTemplates)
                {
                  if (!modifiedObjectsForNotifications.TryGetValue(item.Key, out var modifiedObjects))
                  {
                    modifiedObjects = new PersistentObjectCollection(item.Value.TypeInfo);
                    modifiedObjectsForNotifications[item.Key] = modifiedObjects;
                  }
                  modifiedObjects.Add(persistentObject);
                }
              }
            }
            #endregion
          }
          else // IsInfoExtender
          {
            // An info extender is resolved to the member that points to its owner. If the owner
            // type is notification relevant and has change templates, each existing extender's
            // owner is queued as a changed object under the owner's class type. New extenders are
            // ignored. Example: editing an existing extender record of a customer queues that
            // customer for the change templates.
            var extendedInfo = item.Value.TypeInfo.FindInfoExtenderOwner();
            if (extendedInfo != null && extendedInfo.MemberTypeInfo != null && extendedInfo.MemberTypeInfo.IsNotificationRelevant)
            {
              var templates = GetCachedTemplates(sessionSnapshot.ElrivioUnitOfWork, extendedInfo.MemberTypeInfo.Source.Type); // get templates for all subclasses
              if (templates != null && templates.Length > 0)
              {
                if (templates.Any(x => x.IsChangeEvent))
                {
                  // find owner for info extender
                  foreach (var extender in item.Value.Where(x => !x.IsNewObject))
                  {
                    if (extendedInfo.GetValue(extender) is ElrivioBaseObject ownerObject)
                    {
                      if (!modifiedObjectsForNotifications.TryGetValue(ownerObject.ClassInfo.ClassType, out var ownerObjects))
                      {
                        ownerObjects = new PersistentObjectCollection(XpoCache.FindTypeInfo(ownerObject.ClassInfo.ClassType));
                        modifiedObjectsForNotifications[ownerObject.ClassInfo.ClassType] = ownerObjects;
                      }
                      ownerObjects.Add(ownerObject);
                    }
                  }
                }
              }
            }
          }
        }
        // This is the change pass. For each collected type, every change template's criteria are
        // tested against each object. IsTriggeredBySomeProperty then has to confirm that a
        // property the template watches actually changed before the object is recorded in
        // ObjectsToChange.
        if (modifiedObjectsForNotifications.Count > 0)
        {
          foreach (var modificatedTypesInfoWithObject in modifiedObjectsForNotifications)
          {
            var templates = GetCachedTemplates(sessionSnapshot.ElrivioUnitOfWork, modificatedTypesInfoWithObject.Key); // get templates for all subclasses
            if (templates != null)
            {
              if (templates.Any(x => x.IsChangeEvent))
              {
                foreach (var item in templates.Where(x => x.IsChangeEvent))
                {
                  var criteria = item.FindCriteriaOperator(sessionSnapshot.ElrivioUnitOfWork.UnitOfWork);

                  foreach (var notificationObject in modificatedTypesInfoWithObject.Value)
                  {
                    // The second if is the only statement inside the first one, so the criteria
                    // must fit and the object must implement INotificationSupported.
                    if (criteria is null || notificationObject.Fit(criteria))
                    if (notificationObject is INotificationSupported target)
                    {
                      if (IsTriggeredBySomeProperty(item, target, modificatedTypesInfoWithObject.Value.TypeInfo))
                      {
                        if (!notificationSnapshot.ObjectsToChange.TryGetValue(item, out var deletedObjects))
                        {
                          deletedObjects = new HashSet<INotificationSupported>();
                          notificationSnapshot.ObjectsToChange[item] = deletedObjects;
                        }
                        deletedObjects.Add(target);
                      }
                    }
                  }
                }
              }
            }
          }
        }
        #endregion
      }
      #endregion

      #region Notification Creation Phase
      // Rendering happens only after both phases are complete, so the single renderer created
      // there sees the full set of hits.
      CreateNotificationPatterns(sessionSnapshot.ElrivioUnitOfWork, notificationSnapshot, null);
      #endregion
    }
    catch (Exception ex)
    {
      // The exception is only logged unless ThrowExceptions is set, so by default the caller sees
      // no failure from notification handling.
      var message = "Unexpected exception occurred while creating notification patterns on ElrivioUnitOfWork commit!";
      _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, message);
      if (ThrowExceptions)
      {
        throw new InvalidOperationException(message, ex);
      }
    }
    finally
    {
      // This runs even after the early return for an empty cache, which happens before the culture
      // is switched to the global language.
      GlobalizationManager.ReloadThreadCultureFromLocalLanguageAndRegion();
    }
  }


  /// <summary>
  /// Renders the template against the given object using the test event code, and delivers the
  /// result straight away instead of queueing it. An application notification is created and handed
  /// to showNotification only when the triggering user has a recipient guid. An email is created
  /// and sent only when an address is supplied. The returned text lists the outcome for each
  /// channel and then an errors section if anything failed.
  /// </summary>
  public static string SendTestNotification(INotificationSupported notificationSupported, TriggeredNotificationTemplate template, string email, Action<NotificationEmail> sendEmailAction, Action<ApplicationNotification?> showNotification)
  {
    StringBuilder sbMessage = new StringBuilder();
    StringBuilder sbErrorMessage = new StringBuilder();
    PersistentTemplateRenderer renderer = new PersistentTemplateRenderer(template.ElrivioSession, true);
    renderer.SetTargetObject(notificationSupported);
    var cachedTemplate = template.ConvertToCachedObjectIfEnabled(true);
    var notificationPattern = renderer.CreateNotificationPattern(cachedTemplate, "SendTestNotification_Action", true);
    // Stamping DateProcessed keeps ProcessPendingNotificationPatternsAsync from picking up this
    // pattern, because that method only loads patterns whose DateProcessed is null.
    notificationPattern.DateProcessed = DateTime.Now;
    ApplicationNotification? not = null;
    if (template.IsApplicationNotification)
    {
      // If the triggering user or its recipient guid is missing, no application notification is
      // created and no message about it is added.
      if (renderer.TriggeredBy?.NotificationRecipientGuid != null)
      {
        not = CreateNotificationFromPattern(notificationPattern, renderer.TriggeredBy.NotificationRecipientGuid.Value, renderer.TriggeredBy.UserName);
        not.IsShownBySystem = true;
        sbMessage.AppendLine(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationManager_SendTestNotification_NotificationSuccess);
      }
    }
    if (template.IsEmailNotification)
    {
      if (string.IsNullOrWhiteSpace(email))
      {
        sbMessage.AppendLine(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationManager_SendTestNotification_EmailNotCreated);
        sbErrorMessage.AppendLine(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationManager_SendTestNotification_PersonNoEmail);
      }
      else
      {
        var mail = CreateNotificationEmailFromPattern(notificationPattern, email);
        // commit to db - required by send action!
        template.ElrivioUnitOfWork.CommitChanges();
        try
        {
          sendEmailAction.Invoke(mail);
          sbMessage.AppendLine(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationManager_SendTestNotification_EmailSucess);
        }
        catch (Exception ex)
        {
          sbMessage.AppendLine(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationManager_SendTestNotification_EmailNotSent);
          sbErrorMessage.AppendLine($" - {ex.Message}");
        }
      }
    }

    // The blank line separates the success lines from the errors section.
    sbMessage.AppendLine();
    if (sbErrorMessage.Length > 0)
    {
      sbMessage.AppendLine(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationManager_SendTestNotification_Errors);
      sbMessage.Append(sbErrorMessage);
    }

    if (not != null)
    {
      if (showNotification != null)
      {
        showNotification.Invoke(not);
      }
    }
    return sbMessage.ToString();
  }

  static Dictionary<string, string>? noticficationCodes = null;
  /// <summary>
  /// The map is built lazily on first access from the localized resources.
  /// RefreshEventCodesTranslation resets it to null, which makes the next access rebuild it, for
  /// example after a language change.
  /// </summary>
  static Dictionary<string, string> NoticficationCodes
  {
    get
    {
      if (noticficationCodes == null)
      {
        noticficationCodes = new Dictionary<string, string> {
          { COMMIT_TRIGGER_CREATE_CODE, LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Created },
          { COMMIT_TRIGGER_CHANGE_CODE, LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Changed },
          { COMMIT_TRIGGER_DELETE_CODE, LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Deleted },
          { COMMIT_TRIGGER_ADD_DOCUMENT_CODE, LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Document_Added },
          { COMMIT_TRIGGER_REMOVE_DOCUMENT_CODE, LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Document_Removed },
          { COMMIT_TRIGGER_ADD_COMMENT_CODE, LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Comment_Added },
          { COMMIT_TRIGGER_CHANGE_COMMENT_CODE, LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Comment_Changed },
          { COMMIT_TRIGGER_REMOVE_COMMENT_CODE, LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Comment_Deleted },
        };
      }
      return noticficationCodes;

    }
  }

  /// <summary>
  /// Unknown codes are returned unchanged. Example: "CREATE" yields the localized created text,
  /// while an unregistered "CUSTOM" yields "CUSTOM".
  /// </summary>
  public static string FindNotificationEventTranslation(string code)
  {
    if (NoticficationCodes.TryGetValue(code, out var text))
    {
      return text;
    }
    return code;
  }

  public static void RefreshEventCodesTranslation()
  {
    noticficationCodes = null;
  }

  /// <summary>
  /// Builds the list of extra subscriber codes that are offered for a template. The watchers entry
  /// is added first when the target type implements IWatchersSupported, and then
  /// CustomizeSubscribers handlers may add more. When the args have no target type, neither step
  /// runs and only what the args collect by themselves is returned.
  /// </summary>
  public static IEnumerable<CheckObjectModificator> GetExtraSubscribersFromType(NotificationTemplate template)
  {
    var args = new CustomizeNotificationSubscribersArgs(template);

    if (args.TargetType != null)
    {
      if (typeof(IWatchersSupported).IsAssignableFrom(args.TargetType))
      {
        args.AddSubscriber(WATCHERS_CODE, LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_BusinessModelling_NotificationManagement_NotificationSubscribersManager_CreateDictionary_Watchers);
      }

      CustomizeSubscribers?.Invoke(template, args);
    }

    return args.GetSubscribers();
  }

  /// <summary>
  /// The argument checks and the INotificationSupported check run outside the try block, so those
  /// failures always throw. Only rendering errors are logged and left unthrown, unless
  /// ThrowExceptions is set. Recipients passed in are added to the renderer's AdditionalRecipients
  /// before the target is set.
  /// </summary>
  public static void CreateNotificationPattern(IElrivioSession session, ElrivioBaseObject objectForNotification, TriggeredNotificationTemplate template, IEnumerable<Guid>? recipientsToNotify, string? notificationEventCode = null)
  {
    ElrivioArgumentException.ThrowIfNull(session);
    ElrivioArgumentException.ThrowIfNull(objectForNotification);
    if (objectForNotification is INotificationSupported supported)
    {
      try
      {
        var templateRenderer = new PersistentTemplateRenderer(session);
        if (recipientsToNotify != null)
        {
          templateRenderer.AdditionalRecipients.AddRange(recipientsToNotify);
        }
        templateRenderer.SetTargetObject(supported);
        var cachedTemplate = template.ConvertToCachedObjectIfEnabled(true);
        templateRenderer.CreateNotificationPattern(cachedTemplate, notificationEventCode);
      }
      catch (Exception ex)
      {
        var message = "Exception occured while generating notification pattern";
        _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, message);
        if (ThrowExceptions)
        {
          throw new InvalidOperationException(message, ex);
        }
      }
    }
    else
    {
      throw new InvalidOperationException($"Notification Pattern cannot be created, because 'objectForNotification' does not implement interface 'INotificationSupported'. TargetType: {objectForNotification.ClassInfo.ClassType}");
    }
  }

  /// <summary>
  /// Convenience overload with no additional recipients and no event code.
  /// </summary>
  public static void CreateNotificationPattern(IElrivioSession session, ElrivioBaseObject objectForNotification, string templateCode)
  {
    CreateNotificationPattern(session, objectForNotification, templateCode, null);
  }

  public static void CreateNotificationPattern(IElrivioSession session, ElrivioBaseObject objectForNotification, string templateCode, IEnumerable<Guid>? additionalRecipients)
  {
    CreateNotificationPattern(session, objectForNotification, templateCode, additionalRecipients, null);
  }

  /// <summary>
  /// Looks up the triggered template by Code through FindObjectInTransaction and then delegates to
  /// the overload that takes the template object. A missing template, or a target that does not
  /// implement INotificationSupported, throws InvalidOperationException without any logging.
  /// </summary>
  public static void CreateNotificationPattern(IElrivioSession session, ElrivioBaseObject objectForNotification, string templateCode, IEnumerable<Guid>? recipientsToNotify, string? notificationEventCode = null)
  {
    ElrivioArgumentException.ThrowIfNull(session);
    ElrivioArgumentException.ThrowIfNull(objectForNotification);
    if (objectForNotification is INotificationSupported)
    {
      var templates = session.FindObjectInTransaction<TriggeredNotificationTemplate>(x => x.Code == templateCode, templateCode);
      if (templates != null)
      {
        CreateNotificationPattern(session, objectForNotification, templates, recipientsToNotify, notificationEventCode);
      }
      else
      {
        throw new InvalidOperationException($"Notification template with code '{templateCode}' does not exist");
      }
    }
    else
    {
      throw new InvalidOperationException($"Notification Pattern cannot be created, because 'objectForNotification' does not implement interface 'INotificationSupported'. TargetType: {objectForNotification.ClassInfo.ClassType}");
    }
  }
  #endregion

  #region Scheduled notifications

  /// <summary>
  /// Resolves the scheduled template by Code and delegates to the overload below. The
  /// ArgumentException for an unknown code is thrown inside the try block, so it is only logged
  /// unless ThrowExceptions is set. The ResultMessage from the other overload is discarded.
  /// </summary>
  public static void CreateScheduledNotificationPatterns(IElrivioSession session, string templateCode)
  {
    try
    {
      ScheduledNotificationTemplate? template = session.Query<ScheduledNotificationTemplate>().FirstOrDefault(x => x.Code == templateCode);
      if (template != null)
      {
        CreateScheduledNotificationPatterns(session, template);
      }
      else
      {
        throw new ArgumentException($"Notification scheduling group with Code '{templateCode}' was not found ind DB.");
      }
    }
    catch (Exception ex)
    {
      var message = "Exception occured while creating scheduled notification patterns!";
      _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, message);
      if (ThrowExceptions)
      {
        throw new InvalidOperationException(message, ex);
      }
    }
  }

  /// <summary>
  /// Loads every object of the template's type that fits its Criteria, including changes in the
  /// current transaction, and then renders either one pattern per object or a single pattern for
  /// all of them. The CronExpression is passed as the event code. When Criteria is blank, nothing
  /// is created and an empty ResultMessage is returned. A missing template or object type throws.
  /// </summary>
  public static ResultMessage CreateScheduledNotificationPatterns(IElrivioSession uow, ScheduledNotificationTemplate template)
  {
    ResultMessage message = new ResultMessage();
    if (template == null)
    {
      throw new InvalidOperationException("Notification Template is null!.");
    }
    if (template.NotificationObjectType == null || template.NotificationObjectType.SystemTypeInfo == null)
    {
      throw new InvalidOperationException($"Notification Template '{template.Name}' has no Object Type.");
    }

    if (!string.IsNullOrWhiteSpace(template.Criteria))
    {
      var templateRenderer = new PersistentTemplateRenderer(uow);
      var parsedCriteria = XpoObjectInCriteriaProcessingHelper.ParseCriteria(uow.Session, template.Criteria);

      var objects = new XPCollection(PersistentCriteriaEvaluationBehavior.InTransaction, uow.Session, template.NotificationObjectType.SystemTypeInfo.Type, parsedCriteria);
      var cachedTemplate = template.ConvertToCachedObjectIfEnabled(true);
      // Each object gets its own pattern. A failure on one object is logged and the loop goes on,
      // leaving a warning in the result. When ThrowExceptions is set, the first failure aborts the
      // loop.
      if (objects.Count > 0 && template.EveryObjectInSeparateNotification)
      {
        // every object in notification
        string? errorMessage = null;
        foreach (var myItem in objects)
        {
          try
          {
            if (myItem is INotificationSupported target)
            {
              templateRenderer.SetTargetObject(target);
              templateRenderer.CreateNotificationPattern(cachedTemplate, template.CronExpression);
            }
          }
          catch (Exception ex)
          {
            var txt = "Exception occured while generating scheduled notifications! Every object in separate notification.";
            errorMessage = "Error occurred while generating notification pattern! More info in system logs.";
            _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, txt);
            if (ThrowExceptions)
            {
              throw new InvalidOperationException(txt, ex);
            }
          }
        }
        if (errorMessage != null)
        {
          message.Text = errorMessage;
          message.IsWarning = true;
        }
        else
        {
          message.Text = "Notification patterns were sucessfuly created! EveryObjectInSeparateNotification: true";
        }
      }
      else if (objects.Count > 0 || template.SendNotificationIfEmpty)
      {
        // all objects in one notification
        try
        {
          ManyTemplateRenderer manyTemplateRenderer = new ManyTemplateRenderer(uow);
          manyTemplateRenderer.SetTargetObjects(objects.OfType<object>());
          var pattern = manyTemplateRenderer.CreateNotificationPattern(cachedTemplate, template.CronExpression);
          // A null pattern means the renderer produced nothing, which the message attributes to a
          // possible lack of recipients.
          if (pattern != null)
          {
            if (objects.Count == 0)
            {
              message.Text = "EMPTY Notification pattern was successfully created!";
            }
            else
            {
              message.Text = "Notification pattern was successfully created!";
            }
          }
          else
          {
            message.Text = "Notification pattern was not created! Possible no recipients?";
            message.IsWarning = true;
          }
        }
        catch (Exception ex)
        {
          string text = "Exception occured while generating scheduled notifications! All objects in one notification.";
          _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, text);
          message.Text = "Erroc occurred while generating notification pattern! More info in system logs.";
          message.IsWarning = true;
          if (ThrowExceptions)
          {
            throw new InvalidOperationException(text, ex);
          }
        }
      }
      else if (objects.Count == 0)
      {
        message.Text = "Notification pattern was not created! Loaded 0 objects and SendNotificationIfEmpty is False.";
        message.IsWarning = true;
      }
    }

    return message;
  }

  /// <summary>
  /// Renders one combined pattern for an explicit list of targets using a scheduled template found
  /// by Code. A template that ConvertToCachedObjectIfEnabled does not convert is silently skipped.
  /// An unknown code throws inside the try block, so it is logged and rethrown only under
  /// ThrowExceptions.
  /// </summary>
  public static void CreateScheduledNotifications(IElrivioSession session, string templateCode, List<object> targetObjects, string? notificationEventCode = null)
  {
    try
    {
      var template = session.FindObjectInTransaction<ScheduledNotificationTemplate>(x => x.Code == templateCode, templateCode);
      if (template == null)
      {
        throw new ArgumentException($"Notification template with code: '{templateCode}' was not found");
      }
      else
      {
        var cachedTemplate = template.ConvertToCachedObjectIfEnabled();
        if (cachedTemplate != null)
        {
          var manyTemplateRenderer = new ManyTemplateRenderer(session);
          manyTemplateRenderer.SetTargetObjects(targetObjects);
          manyTemplateRenderer.CreateNotificationPattern(cachedTemplate, notificationEventCode);
        }
      }
    }
    catch (Exception ex)
    {
      var message = "Exception occured while creating scheduled notifications.";
      _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, message);
      if (ThrowExceptions)
      {
        throw new InvalidOperationException(message, ex);
      }
    }
  }

  #endregion

  #region Anonymous object notifications

  /// <summary>
  /// Resolves a triggered template by Code and delegates to the overload below. An unknown code is
  /// logged like any other error here.
  /// </summary>
  public static void CreateNotificationPatternsFromAnonymousObject(IElrivioSession session, string templateCode, object anonymousObject, IEnumerable<Guid>? recipientsToNotify, string? notificationEventCode = null)
  {
    try
    {
      var template = session.FindObjectInTransaction<TriggeredNotificationTemplate>(x => x.Code == templateCode, templateCode);
      if (template == null)
      {
        throw new ArgumentException($"Notification template with code: '{templateCode}' was not found");
      }
      else
      {
        CreateNotificationPatternsFromAnonymousObject(session, template, anonymousObject, recipientsToNotify, notificationEventCode);
      }
    }
    catch (Exception ex)
    {
      var message = "Exception occured while creating notification patterns from Anonymous object!";
      _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, message);
      if (ThrowExceptions)
      {
        throw new InvalidOperationException(message, ex);
      }
    }
  }

  /// <summary>
  /// Renders a template against an arbitrary object through AnonymousTemplateRenderer instead of a
  /// persistent object. Nothing is rendered when ConvertToCachedObjectIfEnabled returns null, and
  /// extra recipient guids are added before the target is set.
  /// </summary>
  public static void CreateNotificationPatternsFromAnonymousObject(IElrivioSession session, TriggeredNotificationTemplate template, object anonymousObject, IEnumerable<Guid>? recipientsToNotify, string? notificationEventCode = null)
  {
    try
    {
      var cachedTemplate = template.ConvertToCachedObjectIfEnabled();
      if (cachedTemplate != null)
      {
        var anonymousRenderer = new AnonymousTemplateRenderer(session);
        if (recipientsToNotify != null)
        {
          anonymousRenderer.AdditionalRecipients.AddRange(recipientsToNotify);
        }
        anonymousRenderer.SetTargetObject(anonymousObject);
        anonymousRenderer.CreateNotificationPattern(cachedTemplate, notificationEventCode);
      }
    }
    catch (Exception ex)
    {
      var message = "Exception occured while creating notification patterns from Anonymous object!";
      _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, message);
      if (ThrowExceptions)
      {
        throw new InvalidOperationException(message, ex);
      }
    }
  }
  #endregion

  #region Processing notification patterns

  #region Xpo db processing

  /// <summary>
  /// Parses each pattern's RecipientsString into guids and records them per pattern Id. It then
  /// loads all recipients not seen before, in chunks, queues the groups among them, and loads the
  /// entity members of those groups in chunks as well. The two local functions share the recipients
  /// result and the pending lists through their closures, and each clears its list after a load.
  /// </summary>
  private static async Task<ProcessingRecipients> LoadRecipientsAsync(
      IElrivioUnitOfWork uow, NotificationPattern[] patterns, CancellationToken cancellationToken)
  {
    var recipients = new ProcessingRecipients();

    // used for not loading from db repetitively
    var handledSubscribers = new HashSet<Guid>(50);

    var handledGroups = new HashSet<Guid>(50);
    var recipientsToLoad = new List<Guid>(50);
    var recipientGroups = new List<Guid>(50);

    foreach (var item in patterns)
    {
      if (!string.IsNullOrWhiteSpace(item.RecipientsString))
      {
        var lst = ShortGuidHashSetValueConverter.ConvertStringToHashSet(item.RecipientsString);
        if (lst?.Count > 0)
        {
          if (!recipients.PatternRecipients.TryGetValue(item.Id, out var patternRecipients))
          {
            patternRecipients = new HashSet<Guid>(20);
            recipients.PatternRecipients[item.Id] = patternRecipients;
          }
          foreach (var recGuid in lst)
          {
            patternRecipients.Add(recGuid);

            // A guid is queued only if it is neither cached nor already queued, so a recipient
            // shared by many patterns is loaded once.
            if (!recipients.Recipients.ContainsKey(recGuid) && handledSubscribers.Add(recGuid))
            {
              recipientsToLoad.Add(recGuid);
            }
            // Flushing at exactly 1950 keeps the query's IN list below the limit named in the
            // comment. Example: 4,000 new guids flush at 1,950 and again at 3,900, and the
            // remaining 100 are loaded after the loop.
            if (recipientsToLoad.Count == 1950) // limit is 2100 parameters in DB, so let's do this manually for now
            {
              await LoadRecipients();
            }
          }
        }
      }
    }
    if (recipientsToLoad.Count > 0)
    {
      await LoadRecipients();
    }

    // we need to handle the subgroups and end members
    if (recipientGroups.Count > 0)
    {
      await LoadSubRecipients();
    }

    return recipients;

    async Task LoadRecipients()
    {
      // The Contains filter reads recipientsToLoad when the query runs.
      // GenerateApplicationNotifications is true only for NotificationRecipientEntity rows that
      // have it set, so groups never receive application notifications directly.
      var members = await uow.Query<NotificationRecipient>()
        .Where(x => recipientsToLoad.Contains(x.Guid))
        .Select(x => new
        {
          x.Guid,
          x.Email,
          x.Name,
          GenerateApplicationNotifications = x is NotificationRecipientEntity && ((NotificationRecipientEntity)x).GenerateApplicationNotifications,
          x.NotificationRecipientType,
        })
        .ToArrayAsync(cancellationToken);
      foreach (var member in members)
      {
        if (!recipients.Recipients.TryGetValue(member.Guid, out var cm))
        {
          cm = new CachedRecipient(member.Guid, member.Email, member.Name, member.GenerateApplicationNotifications, member.NotificationRecipientType);
          recipients.Recipients[member.Guid] = cm;
        }
        if (cm.Type == NotificationRecipientType.Group)
        {
          // handledGroups makes sure each group's members are loaded once, even when the group
          // appears in several chunks.
          if (handledGroups.Add(cm.Guid))
          {
            recipientGroups.Add(cm.Guid);
            if (recipientGroups.Count == 1950) // limit is 2100 parameters in DB, so let's do this manually for now
            {
              await LoadSubRecipients();
            }
          }
        }
      }
      recipientsToLoad.Clear();
    }

    async Task LoadSubRecipients()
    {
      // Only links with both ends set are loaded. Every member is cached once as an Entity, even
      // when it belongs to several groups, and is then added to each group's cached entry through
      // AddRecipient.
      var groupLinks = await uow.Query<NotificationRecipientToGroupLink>()
        .Where(x => x.NotificationRecipientEntity != null && x.NotificationRecipientGroup != null && recipientGroups.Contains(x.NotificationRecipientGroup.Guid))
        .Select(x => new
        {
          EntityId = x.NotificationRecipientEntity.Guid,
          GroupId = x.NotificationRecipientGroup.Guid,
          x.NotificationRecipientEntity.Email,
          x.NotificationRecipientEntity.GenerateApplicationNotifications,
          x.NotificationRecipientEntity.Name,
        })
        .ToArrayAsync(cancellationToken);

      foreach (var groupLink in groupLinks)
      {
        if (!recipients.Recipients.TryGetValue(groupLink.EntityId, out var cm))
        {
          cm = new CachedRecipient(groupLink.EntityId, groupLink.Email, groupLink.Name, groupLink.GenerateApplicationNotifications, NotificationRecipientType.Entity);
          recipients.Recipients[groupLink.EntityId] = cm;
        }
        recipients.Recipients.GetValue(groupLink.GroupId, default!)?.AddRecipient(cm);
      }
      recipientGroups.Clear();
    }
  }

  /// <summary>
  /// Yields the entity recipients of one pattern, expanding groups one level into their members.
  /// The handled set prevents duplicates. Example: a user listed directly and also through a group
  /// listed on the same pattern is yielded once. Guids that did not load from the database are
  /// skipped. The method is an iterator, so nothing runs until the caller enumerates it.
  /// </summary>
  private static IEnumerable<CachedRecipient> GetRecipientEntitiesForPattern(
      NotificationPattern pattern, ProcessingRecipients processing)
  {
    var handled = new HashSet<Guid>(50);

    if (processing.PatternRecipients.TryGetValue(pattern.Id, out var patternRecipients))
    {
      foreach (var item in patternRecipients)
      {
        if (processing.Recipients.TryGetValue(item, out var recipient) && handled.Add(recipient.Guid))
        {
          if (recipient.Type == NotificationRecipientType.Entity)
          {
            yield return recipient;
          }
          else
          {
            if (recipient.Recipients?.Count > 0)
            {
              foreach (var memberRecipient in recipient.Recipients.Values)
              {
                if (handled.Add(memberRecipient.Guid))
                {
                  yield return memberRecipient;
                }
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Processes unprocessed patterns oldest first, in batches of 500, each batch in its own unit of
  /// work. Every pattern in a batch gets DateProcessed, even when it has no recipients, so the next
  /// query moves on to newer rows. Example: 1,200 pending patterns give batches of 500, 500 and
  /// 200, and the short third batch ends the loop. Exceptions are not caught here, and if one
  /// occurs CommitChanges for that batch is never reached.
  /// </summary>
  public static async Task<NotificationGeneratorResult> ProcessPendingNotificationPatternsAsync(
      IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken = default)
  {
    var result = new NotificationGeneratorResult();

    var canContinue = true;
    while (canContinue)
    {
      canContinue = false;
      // One timestamp is taken per batch, so all patterns processed together share the same
      // DateProcessed.
      var now = DateTimeProvider.Now;
      using (var uow = uowFactory.CreateUnitOfWork())
      {
        var patterns = await uow.Query<NotificationPattern>()
          .Where(x => x.DateProcessed == null)
          .OrderBy(x => x.DateInsert)
          .Take(500)
          .ToArrayAsync(cancellationToken);
        if (patterns.Length == 0)
        {
          break;
        }
        // Only a full batch suggests that more patterns may be waiting. With exactly 500 pending
        // patterns, the extra pass finds none and breaks.
        if (patterns.Length == 500)
        {
          canContinue = true;
        }

        var recipients = await LoadRecipientsAsync(uow, patterns, cancellationToken);

        foreach (var pattern in patterns)
        {
          foreach (var recipient in GetRecipientEntitiesForPattern(pattern, recipients))
          {
            // An email is created only when the pattern has the email channel and the recipient
            // has a non-blank address. An application notification is created only when the
            // pattern has that channel and the recipient opted in. Both counters are incremented
            // per created item.
            if (pattern.IsEmailNotification && !string.IsNullOrWhiteSpace(recipient.Email))
            {
              CreateNotificationEmailFromPattern(pattern, recipient.Email);
              result.EmailNotificationCount++;
            }
            if (pattern.IsApplicationNotification && recipient.GenerateApplicationNotifications)
            {
              CreateNotificationFromPattern(pattern, recipient.Guid, recipient.Name);
              result.ApplicationNotificationCount++;
            }
          }
          // pattern is fully processed to users, so stop sending it repetetively
          pattern.DateProcessed = now;
        }
        // One commit per batch saves the created emails, the application notifications and the
        // DateProcessed stamps together.
        uow.CommitChanges();
      }
    }
    return result;
  }

  /// <summary>
  /// The notification is created in the pattern's own session, so it is saved when that session
  /// commits. It copies the pattern's target object type and id so the notification can refer back
  /// to that object.
  /// </summary>
  static ApplicationNotification CreateNotificationFromPattern(NotificationPattern pattern, Guid recipientGuid, string recipientName)
  {
    var appNotification = new ApplicationNotification(pattern.Session)
    {
      NotificationPattern = pattern,
      RecipientGuid = recipientGuid,
      RecipientName = recipientName,
      ObjectType = pattern.TargetObjectType,
      ObjectId = pattern.TargetObjectId,
    };
    return appNotification;
  }

  /// <summary>
  /// The new email starts in the Waiting state, and its body format follows the pattern's
  /// IsEmailInHtml flag. Like application notifications, it lives in the pattern's session and is
  /// saved with it.
  /// </summary>
  static NotificationEmail CreateNotificationEmailFromPattern(NotificationPattern pattern, string notificationEmail)
  {
    var email = new NotificationEmail(pattern.Session)
    {
      NotificationPattern = pattern,
      Body = pattern.EmailBody,
      Subject = pattern.EmailSubject,
      BodyFormat = pattern.IsEmailInHtml ? MailBodyFormat.Html : MailBodyFormat.PlainText,
      MailMessageState = MailMessageState.Waiting,
      To = notificationEmail,
    };
    return email;
  }

  #endregion


  #endregion

  /// <summary>
  /// Returns true once any notification-relevant changed property, including changes in nested
  /// sessions, is one the template watches, checked with no extender name. If none matches and the
  /// type owns info extenders, each relevant extender's changed properties are checked with that
  /// extender's name. Example: a change to only City on an extender named Address is tested as
  /// IsNotificationProperty("City", "Address").
  /// </summary>
  private bool IsTriggeredBySomeProperty(CachedNotificationTemplate template, INotificationSupported obj, ElrivioTypeInfo? typeInfo)
  {
    if (obj == null || template == null || typeInfo == null)
    {
      return false;
    }
    bool allowSendingNotification = false;

    #region Notification relevant properties
    var changes = obj.Changes;

    if (changes != null && changes.CountFromAllSessions > 0)
    {
      IPropertyChange[] changedPropeties = changes.GetChangedPropertiesIncludingNestedSessions().ToArray();
      foreach (var prop in changedPropeties)
      {
        if (!allowSendingNotification)
        {
          allowSendingNotification = prop.MemberInfo != null && prop.MemberInfo.IsNotificationRelevant && template.IsNotificationProperty(prop.PropertyName, null);
        }
      }
    }
    #endregion

    #region InfoExtender deleted, added and modified objects handling

    if (!allowSendingNotification && typeInfo.IsInfoExtenderOwner)
    {
      var extenderInfos = typeInfo.FindInfoExtenders();
      if (extenderInfos.Length > 0)
      {
        foreach (var item in extenderInfos)
        {
          if (!allowSendingNotification && item.MemberTypeInfo != null && item.MemberTypeInfo.IsNotificationRelevant)
          {
            var extendedObject = item.GetValue(obj) as INotificationSupported;
            if (extendedObject is not null)
            {
              #region Notification relevant properties
              var changesEx = extendedObject.Changes;

              if (changesEx != null && changesEx.CountFromAllSessions > 0)
              {
                IPropertyChange[] changedPropeties = changesEx.GetChangedPropertiesIncludingNestedSessions().ToArray();
                foreach (var prop in changedPropeties)
                {
                  if (!allowSendingNotification)
                  {
                    allowSendingNotification = prop.MemberInfo != null && prop.MemberInfo.IsNotificationRelevant && template.IsNotificationProperty(prop.PropertyName, item.Name);
                  }
                }
              }
              #endregion
            }
          }
        }
      }
    }
    #endregion
    return allowSendingNotification;
  }

  /// <summary>
  /// Creates the renderer lazily once and reuses it for every category, switching NotificationType
  /// before each one. The order is create, change, delete, added comments, changed comments,
  /// removed comments, added documents, removed documents. Every pattern rendered here is marked as
  /// created by the notification system.
  /// </summary>
  void CreateNotificationPatterns(IElrivioSession uow, NotificationSnapshot notificationSnapshot, IEnumerable<Guid>? additionalRecipients = null)
  {
    PersistentTemplateRenderer? persistentRenderer = null;
    if (notificationSnapshot.HasObjectsToCreate)
    {
      persistentRenderer = CreatePersistentRenderer(uow, additionalRecipients);
      persistentRenderer.NotificationType = NotificationRecordType.Create;

      var eventCode = COMMIT_TRIGGER_CREATE_CODE;
      CreatePatternsForPersistentObjects(persistentRenderer, eventCode, notificationSnapshot.ObjectsToCreate, true);
    }
    if (notificationSnapshot.HasObjectsToChange)
    {
      if (persistentRenderer == null)
      {
        persistentRenderer = CreatePersistentRenderer(uow, additionalRecipients);
      }
      persistentRenderer.NotificationType = NotificationRecordType.Change;

      var eventCode = COMMIT_TRIGGER_CHANGE_CODE;
      CreatePatternsForPersistentObjects(persistentRenderer, eventCode, notificationSnapshot.ObjectsToChange, true);
    }
    if (notificationSnapshot.HasObjectsToDelete)
    {
      if (persistentRenderer == null)
      {
        persistentRenderer = CreatePersistentRenderer(uow, additionalRecipients);
      }
      persistentRenderer.NotificationType = NotificationRecordType.Delete;

      var eventCode = COMMIT_TRIGGER_DELETE_CODE;
      CreatePatternsForPersistentObjects(persistentRenderer, eventCode, notificationSnapshot.ObjectsToDelete, true);
    }
    if (notificationSnapshot.HasAddedComments)
    {
      if (persistentRenderer == null)
      {
        persistentRenderer = CreatePersistentRenderer(uow, additionalRecipients);
      }
      persistentRenderer.NotificationType = NotificationRecordType.AddComment;

      var eventCode = COMMIT_TRIGGER_ADD_COMMENT_CODE;
      CreatePatternsForComments(persistentRenderer, eventCode, notificationSnapshot.AddedComments, true);
    }
    if (notificationSnapshot.HasChangedComments)
    {
      if (persistentRenderer == null)
      {
        persistentRenderer = CreatePersistentRenderer(uow, additionalRecipients);
      }
      persistentRenderer.NotificationType = NotificationRecordType.ChangeComment;

      var eventCode = COMMIT_TRIGGER_CHANGE_COMMENT_CODE;
      CreatePatternsForComments(persistentRenderer, eventCode, notificationSnapshot.ChangedComments, true);
    }
    if (notificationSnapshot.HasRemovedComments)
    {
      if (persistentRenderer == null)
      {
        persistentRenderer = CreatePersistentRenderer(uow, additionalRecipients);
      }
      persistentRenderer.NotificationType = NotificationRecordType.DeleteComment;

      var eventCode = COMMIT_TRIGGER_REMOVE_COMMENT_CODE;
      CreatePatternsForComments(persistentRenderer, eventCode, notificationSnapshot.RemovedComments, true);
    }
    if (notificationSnapshot.HasAddedDocuments)
    {
      if (persistentRenderer == null)
      {
        persistentRenderer = CreatePersistentRenderer(uow, additionalRecipients);
      }
      persistentRenderer.NotificationType = NotificationRecordType.AddDocument;

      var eventCode = COMMIT_TRIGGER_ADD_DOCUMENT_CODE;
      CreatePatternsForDocuments(persistentRenderer, eventCode, notificationSnapshot.AddedDocuments, true, true);
    }
    if (notificationSnapshot.HasRemovedDocuments)
    {
      if (persistentRenderer == null)
      {
        persistentRenderer = CreatePersistentRenderer(uow, additionalRecipients);
      }
      persistentRenderer.NotificationType = NotificationRecordType.DeleteDocument;

      var eventCode = COMMIT_TRIGGER_REMOVE_DOCUMENT_CODE;
      CreatePatternsForDocuments(persistentRenderer, eventCode, notificationSnapshot.RemovedDocuments, false, true);
    }
  }

  /// <summary>
  /// Builds a renderer for the session and copies any additional recipient guids into it.
  /// </summary>
  PersistentTemplateRenderer CreatePersistentRenderer(IElrivioSession session, IEnumerable<Guid>? additionalPartiesToNotify)
  {
    var persistentRenderer = new PersistentTemplateRenderer(session);
    if (additionalPartiesToNotify != null)
    {
      persistentRenderer.AdditionalRecipients.AddRange(additionalPartiesToNotify);
    }
    return persistentRenderer;
  }

  /// <summary>
  /// One pattern is rendered per template and target object. Comment is cleared first because
  /// CreatePatternsForComments leaves its last comment set on the shared renderer. A failure on one
  /// object is logged and the loop continues, unless ThrowExceptions is set.
  /// </summary>
  void CreatePatternsForPersistentObjects(PersistentTemplateRenderer renderer, string notificationEvent, Dictionary<CachedNotificationTemplate, HashSet<INotificationSupported>> objectsForNotification, bool markedAsCreatedBySystem)
  {
    foreach (var item in objectsForNotification)
    {
      foreach (var myItem in item.Value)
      {
        try
        {
          renderer.Comment = null;
          renderer.SetTargetObject(myItem);
          var pattern = renderer.CreateNotificationPattern(item.Key, notificationEvent);

          if (pattern != null && markedAsCreatedBySystem)
          {
            pattern.MarkAsCreatedByNotificationSystem();
          }
        }
        catch (Exception ex)
        {
          var message = "Error occured while creating notification patterns for persistent objects";
          _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, message);
          if (ThrowExceptions)
          {
            throw new InvalidOperationException(message, ex);
          }
        }
      }
    }
  }

  /// <summary>
  /// The addDocuments flag decides which link property carries the collection. The other property
  /// is set to null so that links from an earlier call do not appear in this pattern. Comment is
  /// cleared for the same reason.
  /// </summary>
  void CreatePatternsForDocuments(PersistentTemplateRenderer renderer, string notificationEvent, Dictionary<CachedNotificationTemplate, List<DocumentLinkCollection>> objectsForNotification, bool addDocuments, bool markedAsCreatedBySystem)
  {
    foreach (var item in objectsForNotification)
    {
      foreach (var myItem in item.Value)
      {
        try
        {
          renderer.Comment = null;
          renderer.SetTargetObject(myItem.TargetObject);
          if (addDocuments)
          {
            renderer.NewDocumentLinks = myItem.Assignations;
            renderer.DeletedDocumentLinks = null;
          }
          else
          {
            renderer.NewDocumentLinks = null;
            renderer.DeletedDocumentLinks = myItem.Assignations;
          }
          var pattern = renderer.CreateNotificationPattern(item.Key, notificationEvent);

          if (pattern != null && markedAsCreatedBySystem)
          {
            pattern.MarkAsCreatedByNotificationSystem();
          }
        }
        catch (Exception ex)
        {
          var message = "Error occured while creating notification patterns for documents";
          _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, message);
          if (ThrowExceptions)
          {
            throw new InvalidOperationException(message, ex);
          }
        }
      }
    }
  }

  /// <summary>
  /// Sets the target once per owner and renders one pattern per comment. Failures on a single
  /// comment are caught, so the remaining comments still render. When ThrowExceptions is set, the
  /// inner wrapped exception is also caught by the outer block, logged a second time and rethrown
  /// unchanged.
  /// </summary>
  void CreatePatternsForComments(PersistentTemplateRenderer renderer, string notificationEvent, Dictionary<CachedNotificationTemplate, List<CommentAssignationCollection>> objectsForNotification, bool markedAsCreatedBySystem)
  {
    foreach (var item in objectsForNotification)
    {
      foreach (var myItem in item.Value)
      {
        try
        {
          renderer.SetTargetObject(myItem.TargetObject);
          foreach (var comment in myItem.Comments)
          {
            try
            {
              renderer.Comment = comment;
              var pattern = renderer.CreateNotificationPattern(item.Key, notificationEvent);

              if (pattern != null && markedAsCreatedBySystem)
              {
                pattern.MarkAsCreatedByNotificationSystem();
              }
            }
            catch (Exception ex)
            {
              var message = "Error occured while creating notification patterns for comment";
              _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, message);
              if (ThrowExceptions)
              {
                throw new InvalidOperationException(message, ex);
              }
            }
          }
        }
        catch (Exception ex)
        {
          _logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, "Error while creating notification patterns for comments");
          if (ThrowExceptions)
          {
            throw;
          }
        }
      }
    }
  }

  /// <summary>
  /// Writes DateDisplayed for one notification with a single update statement through the data
  /// layer, without loading the object into a unit of work.
  /// </summary>
  public static void MarkNotificationAsDisplayedByDirectQuery(IUnitOfWorkFactory uowFactory, DateTime dateDisplayed, int notificationId)
  {
    IDataLayer dataLayer = uowFactory.GetDataLayer();
    var updateNotification = ElrivioUpdateStatement.Create(dataLayer.Dictionary.GetClassInfo(typeof(ApplicationNotification)))
        .WithProperty(nameof(ApplicationNotification.DateDisplayed), (DateTime?)dateDisplayed)
        .WithId(notificationId, nameof(ApplicationNotification.Id));

    dataLayer.ModifyData(updateNotification);
  }

  /// <summary>
  /// Does nothing for a null or empty id array. A single id becomes an equality condition and
  /// several ids become an IN condition. Example: [7] gives Id = 7, while [7, 8, 9] gives Id IN (7,
  /// 8, 9). The id count is passed as the expected number of affected records.
  /// </summary>
  public static void MarkNotificationsAsShownInSystemByDirectQuery(IUnitOfWorkFactory uowFactory, params int[] notificationIds)
  {
    if (notificationIds != null && notificationIds.Length > 0)
    {
      IDataLayer dataLayer = uowFactory.GetDataLayer();
      var statement = ElrivioUpdateStatement.Create(dataLayer.Dictionary.GetClassInfo(typeof(ApplicationNotification)))
          .WithProperty(nameof(ApplicationNotification.IsShownBySystem), (bool?)true)
          .WithRecordsAffected(notificationIds.Length);
      var queryOperand = new QueryOperand(nameof(ApplicationNotification.Id), null, DBColumnType.Int32);

      CriteriaOperator condition = notificationIds.Length == 1
          ? new BinaryOperator(queryOperand, new OperandValue(notificationIds[0]), BinaryOperatorType.Equal)
          : new InOperator(queryOperand, notificationIds.Select(x => new OperandValue(x)));
      statement.Condition = condition;
      dataLayer.ModifyData(statement);
    }
  }

  /// <summary>
  /// Marks a user's undisplayed notifications as displayed and shown, 200 per unit of work, and
  /// commits each page. Updated rows no longer match DateDisplayed == null, so each query returns
  /// the next page. Example: 450 notifications give pages of 200, 200 and 50, and the short page
  /// stops the loop. A user without a recipient guid leaves handledRows at 0, which ends the loop
  /// after one pass.
  /// </summary>
  public static async Task MarkNotificationsAsReadByXpoAsync(IUnitOfWorkFactory unitOfWorkFactory, int? userId)
  {
    if (!userId.HasValue)
    {
      return;
    }

    int batchSize = 200;
    // Starting at batchSize makes the while loop run at least once.
    int handledRows = batchSize;
    Guid? recipientGuid = null;
    var now = DateTimeProvider.Now;
    while (handledRows == batchSize)
    {
      handledRows = 0;

      using (IElrivioUnitOfWork uow = unitOfWorkFactory.CreateUnitOfWork())
      {
        // The recipient guid is looked up only once and then reused for every page.
        if (recipientGuid == null)
        {
          recipientGuid = await uow.Query<PermissionPolicyUser>().Where(x => x.Id == userId).Select(x => x.NotificationRecipientGuid).FirstOrDefaultAsync();
        }

        if (recipientGuid != null)
        {
          var notifications = await uow.Query<ApplicationNotification>()
              .Where(x => x.RecipientGuid == recipientGuid && x.DateDisplayed == null)
              .OrderBy(x => x.Id)
              .Take(batchSize)
              .ToArrayAsync();
          handledRows = notifications.Length;

          if (handledRows > 0)
          {
            foreach (var item in notifications)
            {
              item.DateDisplayed = now;
              item.IsShownBySystem = true;
            }
            uow.CommitChanges();
          }
        }
      }
    }
  }
}
