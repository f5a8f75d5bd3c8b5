/*
 * Exposes XPO persistent objects of one type through OData read, PATCH, DELETE and
 * reference-removal endpoints. Every query and commit goes through a single unit of work held by
 * the controller and created from the injected factory on first use, so loaded objects and later
 * changes are committed together. Reads compose a queryable from the key filter and an overridable
 * criteria hook, which by default hides safely deleted rows. PATCH loads the object, applies the
 * JSON body, then replays the owner's recorded collection changes before committing. Those changes
 * are grouped per property, offered to a subclass hook, and otherwise routed to tag, document or
 * generic collection handling.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Interoperability;
using VELTETOR.Enterprise.Utils;
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Enterprise.WebAPI.OData.Serialization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using DevExpress.Xpo.Helpers;
using Microsoft.AspNet.OData;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.OData;

namespace VELTETOR.Enterprise.WebAPI.OData.Controllers
{
    public abstract partial class XpoODataController<TXpoClass, TKey> : ODataController, IXpoODataController
        where TXpoClass : ElrivioBaseObject, ISessionProvider, IXpoPersistentObject
    {

        /// <summary>
        /// Backing store for ElrivioUnitOfWork; once set it is reused for the controller's
        /// lifetime, so an object fetched by GetObject is saved by the same CommitChanges call in
        /// Patch or Delete.
        /// </summary>
        private IElrivioUnitOfWork _unitOfWork;


        public Type GetPersistentType()
        {
            return typeof(TXpoClass);
        }

        public Type GetKeyType()
        {
            return typeof(TKey);
        }

        protected IElrivioUnitOfWork ElrivioUnitOfWork
        {
            get
            {
                // Created lazily from UnitOfWorkFactory on first access, with no locking; later
                // accesses return the same instance.
                if (_unitOfWork == null)
                {
                    _unitOfWork = UnitOfWorkFactory.CreateUnitOfWork();
                }

                return _unitOfWork;
            }
        }

        protected XpoODataModelBuilder ModelBuilder { get; }
        protected ILogger Logger { get; }
        protected IElrivioODataConfiguration ODataConfiguration { get; }

        public IUnitOfWorkFactory UnitOfWorkFactory { get; }
        public XpoODataController(IUnitOfWorkFactory unitOfWorkFactory, XpoODataModelBuilder modelBuilder, ILogger<XpoODataController<TXpoClass, TKey>> logger)
        {
            UnitOfWorkFactory = unitOfWorkFactory;            
            ModelBuilder = modelBuilder;
            Logger = logger;
            // Taken from the model builder so the JSON parsing in Patch uses the same
            // configuration the builder holds.
            ODataConfiguration = modelBuilder.ODataConfiguration;
        }


        /// <summary>
        /// Base implementation of OData Get collection method.
        /// </summary>
        /// <returns>OData-parameterized Queryable of the objects.</returns>
        [HttpGet]
        public virtual IQueryable<TXpoClass> Get()
        {
            // Returns the composed query without executing it; rows are only fetched when the
            // caller enumerates the result.
            return GetObjectsQuery();
        }


        /// <summary>
        /// Base implementation of OData Get single object method.
        /// </summary>
        /// <param name="key">Unique object identifier.</param>
        /// <returns>Queryable, containing matching object or nothing.</returns>
        [HttpGet]
        public virtual SingleResult<TXpoClass> Get([FromODataUri] TKey key)
        {
            // The queryable holds at most the object matching the key, and is empty if it is
            // missing or filtered out as safely deleted.
            IQueryable<TXpoClass> queryable = GetObjectQuery(key);
            return SingleResult.Create(queryable);
        }

        /// <summary>
        /// Queries all objects of given type.
        /// </summary>
        protected virtual IQueryable<TXpoClass> GetObjectsQuery()
        {
            var query = ElrivioUnitOfWork.Query<TXpoClass>();
            // Virtual hook: the base version only adds the safe-delete filter.
            query = AppendObjectQueryCriteria(query);
            //on OData request, we do not follow generic features like single object check and so,
            //as it could result in wrong data display (when we knew, there is single object from request validation)
            return query;
        }

        /// <summary>
        /// Queries given object by it's identifier. First or default object is returned.
        /// </summary>
        /// <param name="key">Unique object identifier.</param>
        /// <returns>Object with the given identifier or null.</returns>
        protected TXpoClass GetObject(TKey key)
        {
            // Executes the query; yields null both when no object has this key and when the object
            // is safely deleted.
            return GetObjectQuery(key).FirstOrDefault();
        }

        /// <summary>
        /// Base queryable for retrieving objects by identifier.
        /// </summary>
        /// <param name="key">Unique object identifier in VELTETOR format.</param>
        /// <returns>Queryable, containing matching object or nothing.</returns>
        public virtual IQueryable<TXpoClass> GetObjectQuery(TKey key)
        {
            var query = ElrivioUnitOfWork.Query<TXpoClass>();
            // Narrows to the given key first, then applies the same general criteria the
            // collection query uses.
            query = AppendObjectQueryPrimaryKeyCriteria(query, key);
            query = AppendObjectQueryCriteria(query);
            //on OData request, we do not follow generic features like single object check and so,
            //as it could result in wrong data display (when we knew, there is single object from request validation)
            return query;
        }

        /// <summary>
        /// Adds an OData API criteria.
        /// </summary>
        /// <param name="query">Queryable to append.</param>
        protected virtual IQueryable<TXpoClass> AppendObjectQueryCriteria(IQueryable<TXpoClass> query)
        {
            // An override that does not call AppendObjectQueryCriteriaCore drops the safe-delete
            // filter for both collection and single-object reads.
            return AppendObjectQueryCriteriaCore(query);
        }

        /// <summary>
        /// Adds unsafe-deleted Objects removal criteria.
        /// </summary>
        /// <param name="query">Queryable to append.</param>        
        protected IQueryable<TXpoClass> AppendObjectQueryCriteriaCore(IQueryable<TXpoClass> query)
        {
            //if object type supports xpo safe-delete behavior
            if (typeof(IBaseSafeDeleting).IsAssignableFrom(typeof(TXpoClass)))
            {
                // The type check runs once against the generic type, not per row; the filter keeps
                // only rows whose DateSafelyDeleted is null, so deleted rows never reach OData
                // clients.
                query = query.Where(i => ((IBaseSafeDeleting)i).DateSafelyDeleted == default(DateTime?));
            }

            return query;
        }

        /// <summary>
        /// OData-Method to perform an update on an object in the VELTETOR database.
        /// </summary>
        /// <param name="key">Unique object identifier in VELTETOR format.</param>
        /// <param name="jElement">The body-json request containing the values to be updated</param>
        /// <returns>The various http response codes (200, 500, ...)</returns>
        [HttpPatch]
        public virtual IActionResult Patch([FromODataUri] TKey key, [FromBody] JsonElement jElement)
        {
            // Rejects the request with 400 before any lookup when model binding reported errors.
            if (!ModelState.IsValid)
            {
                return BadRequest("Invalid request");
            }

            ElrivioTypeInfoCache.SelectPersistentType(typeof(TXpoClass), jElement);

            //Receive the object by method invocation explicitly - for it otherwise resulted in problems when deserializing...
            var xpoObject = GetObject(key);
            // Covers both a missing object and one reported as deleted, answering 404 in either
            // case.
            if (xpoObject.IsNullOrDeleted())
            {
                return NotFound();
            }


            // Apply JSON data directly
            xpoObject = ODataJsonParser.ApplyJsonElement(xpoObject, jElement, ODataConfiguration);

            // Runs after the JSON values are applied and before the commit, so scalar edits and
            // collection edits are saved in one CommitChanges.
            ApplyCollectionChanges(xpoObject);

            ElrivioUnitOfWork.CommitChanges();
            // Updated wraps the saved entity; Ok then returns that entity with status 200.
            return Ok(Updated(xpoObject).Entity);
        }

        [HttpPut]
        public virtual IActionResult Put([FromODataUri] TKey key, [Microsoft.AspNetCore.Mvc.ModelBinding.BindNever] TXpoClass obj) //Update (PUT)
        {
            // Always answers 400; BindNever keeps the body from being bound into obj.
            return BadRequest("PUT operation is not supported.");
        }

        [HttpDelete]
        public virtual IActionResult Delete([FromODataUri] TKey key)
        {
            // Uses the same key and criteria filters as GetObject, so an already safely deleted
            // object yields 404.
            var xpoObject = GetObjectQuery(key).FirstOrDefault();
            if (xpoObject.IsNullOrDeleted())
            {
                return NotFound();
            }

            // Where possible we perform Soft delete...
            if (xpoObject as ISafeDeleting != null)
            {
                ((ISafeDeleting)xpoObject).DateSafelyDeleted = DateTime.UtcNow;
            }
            else
            {
                // Reached only when the object does not implement ISafeDeleting; this removes it
                // through XPO instead of stamping a deletion date.
                xpoObject.Delete();
            }

            // Persists either the deletion date or the hard delete.
            ElrivioUnitOfWork.CommitChanges();
            return Ok();
        }

        [HttpDelete]
        public virtual IActionResult DeleteRef([FromODataUri] int key, [FromODataUri] int relatedKey, string navigationProperty)
        {
            // Keys here are plain ints rather than TKey, and zero is treated as absent and
            // rejected.
            if (key == 0)
                throw new ArgumentNullException("key",
                    "Argument 'key' of the 'ApiHelper.DeleteRef' method can not be NULL or Guid.Empty.");
            if (relatedKey == 0)
                throw new ArgumentNullException("relatedKey",
                    "Argument 'relatedKey' of the 'ApiHelper.DeleteRef' method can not be NULL or Guid.Empty.");
            if (String.IsNullOrWhiteSpace(navigationProperty))
                throw new ArgumentNullException("navigationProperty",
                    "Argument 'navigationProperty' of the 'ApiHelper.DeleteRef' method can not be NULL, empty string or contain whitespaces only.");

            // Loaded directly by identifier, so this bypasses the criteria in
            // AppendObjectQueryCriteria, including the safe-delete filter.
            var masterObj = ElrivioUnitOfWork.GetObjectByIdentifier<TXpoClass>(key);
            if (masterObj == null)
            {
                return NotFound();
            }

            var objClassInfo = ElrivioUnitOfWork.GetClassInfo<TXpoClass>();
            var associationProperty = objClassInfo.FindMember(navigationProperty);
            // Only association lists qualify; an unknown member or a single reference answers 400.
            if (associationProperty == null || associationProperty.IsAssociationList == false)
            {
                return BadRequest();
            }

            // The related object is resolved by the collection's element class, not by TXpoClass.
            var obj = ElrivioUnitOfWork.GetObjectByIdentifier(associationProperty.CollectionElementType.ClassType, relatedKey);
            var list = (IList)associationProperty.GetValue(masterObj);
            // Removes the related object from the master's association list; the change is saved
            // by the commit that follows.
            list.Remove(obj);

            ElrivioUnitOfWork.CommitChanges();
            // Success answers 204 with no body.
            return NoContent();
        }

        #region Collection handling

        protected void ApplyCollectionChanges(TXpoClass owner)
        {
            VELTETOR.ElrivioArgumentException.ThrowIfNull(owner);
            if (owner == null)
            {
                return;
            }

            XPClassInfo ownerXpoClassInfo = owner.ClassInfo;
            // Changes are grouped per property, and Enumerable.GroupBy keeps groups in order of
            // first appearance. Example: [Tags#2 Add x, Items#1 Add a, Tags#1 Remove y] processes
            // Tags first (Remove y, then Add x) and then Items (Add a).
            foreach (var property in owner.CollectionChanges.GroupBy(i => i.PropertyName))
            {
                IOrderedEnumerable<CollectionChange> changes = property.OrderBy(i => i.OrderIndex);

                // A subclass returns true to claim the property itself; false falls through to the
                // built-in routing.
                if (!HandlePropertyCollectionChanges(owner, property.Key, changes))
                {
                    // A property name the class metadata does not know throws
                    // MissingMemberException.
                    XPMemberInfo member = ownerXpoClassInfo.FindMember(property.Key);
                    if (member == null)
                        throw new MissingMemberException(owner.GetType().Name, property.Key);

                    // The Tags name is reserved: a non-tagging owner throws, so it never reaches
                    // generic handling.
                    if (member.Name == nameof(ITaggingSupported.Tags))
                    {
                        if (!(owner is ITaggingSupported taggingSupportedOwner))
                            throw new ArgumentException("Tags PropertyName is reserved for ITaggingSupported object.");

                        HandleTagCollectionChanges(taggingSupportedOwner, changes);
                    }
                    else if ((member.Name == nameof(IDocumentsSupported.DocumentLinks) || member.Name == "DocumentSet") && owner is IDocumentsSupported documentsSupportedOwner)
                    {
                        // The two document property names only use document handling when the
                        // owner implements IDocumentsSupported; otherwise they reach the generic
                        // collection path.
                        HandleDocumentCollectionChanges(documentsSupportedOwner, changes);
                    }
                    else
                    {
                        HandleCollectionChanges(owner, member, changes);
                    }

                }
            }

            // Cleared only after every group succeeds, so a replay never runs twice; if a handler
            // throws, the pending changes remain on the owner.
            owner.CollectionChanges.Clear();
        }



        /// <summary>
        /// Default claims no property, so all changes use the built-in routing.
        /// </summary>
        protected virtual bool HandlePropertyCollectionChanges(TXpoClass owner, string propertyName, IOrderedEnumerable<CollectionChange> changes)
        {
            return false;
        }

        private void HandleTagCollectionChanges(ITaggingSupported owner, IOrderedEnumerable<CollectionChange> changes)
        {
            foreach (var change in changes)
            {
                if (change.PropertyName != nameof(ITaggingSupported.Tags))
                {
                    continue;
                }

                // The raw ObjectKey string is the tag name and is not converted to an identifier;
                // a null key is skipped.
                var tagName = change.ObjectKey;
                if (tagName == null)
                {
                    continue;
                }

                if (change.ChangeType == CollectionChangeType.Add)
                {
                    owner.AddTag(tagName);
                }
                else if (change.ChangeType == CollectionChangeType.Remove)
                {
                    owner.RemoveTag(tagName);
                }
                else
                {
                    // Any type other than Add or Remove throws; changes already applied earlier in
                    // the group are not undone here.
                    throw new NotSupportedException($"CollectionChange type {change.ChangeType} is not supported.");
                }
            }
        }

        private void HandleDocumentCollectionChanges(IDocumentsSupported documentsSupportedOwner, IOrderedEnumerable<CollectionChange> changes)
        {
            foreach (var change in changes)
            {
                if (change.PropertyName != nameof(IDocumentsSupported.DocumentLinks) && change.PropertyName != "DocumentSet")
                {
                    continue;
                }

                // Unlike tags, the key is converted to an identifier and the Document is loaded
                // through the owner's own session rather than the controller's unit of work.
                object documentKey = StringUtils.ConvertStringToIdentifier(change.ObjectKey);
                var ownerSession = (IElrivioDataAccessor)((IElrivioSessionProvider)documentsSupportedOwner).ElrivioSession;
                var document = ownerSession.GetObjectByIdentifier<Document>(documentKey);
                if (document == null)
                {
                    // A document that cannot be found is skipped without error.
                    continue;
                }

                if (change.ChangeType == CollectionChangeType.Add)
                {
                    documentsSupportedOwner.LinkDocument(document);
                }
                else if (change.ChangeType == CollectionChangeType.Remove)
                {
                    documentsSupportedOwner.UnlinkDocument(document);
                }
                else
                {
                    throw new NotSupportedException($"CollectionChange type {change.ChangeType} is not supported.");
                }
            }
        }

        private void HandleCollectionChanges(ElrivioBaseObject owner, XPMemberInfo property, IOrderedEnumerable<CollectionChange> changes)
        {
            // Guards against changes that target a scalar or reference member.
            if (!property.IsCollection)
                throw new InvalidOperationException("CollectionChange can not be applied to member " + property.Name + " which is not of collection type.");

            foreach (var change in changes)
            {
                HandleCollectionChange(owner, property, change);
            }
        }

        private void HandleCollectionChange(ElrivioBaseObject owner, XPMemberInfo property, CollectionChange change)
        {
            // Get the target related object
            object objectKey = StringUtils.ConvertStringToIdentifier(change.ObjectKey);
            // The target is loaded through the controller's unit of work by the collection's
            // element type.
            ElrivioBaseObject targetObject = (ElrivioBaseObject)ElrivioUnitOfWork.GetObjectByIdentifier(property.CollectionElementType.ClassType, objectKey);

            if (targetObject == null)
            {
                // An unknown target key is silently ignored, so the change has no effect.
                return;
            }
            // BaseAdd and BaseRemove on the XPO collection add or remove the target directly in
            // the owner's collection.
            var ownerCollection = (XPBaseCollection)property.GetValue(owner);

            // Handle according to ChangeType
            if (change.ChangeType == CollectionChangeType.Add)
            {
                ownerCollection.BaseAdd(targetObject);
            }
            else if (change.ChangeType == CollectionChangeType.Remove)
            {
                ownerCollection.BaseRemove(targetObject);
            }
            else
            {
                throw new NotSupportedException($"CollectionChange type {change.ChangeType} is not supported.");
            }
        }

        #endregion
    }
}
