/*
 * Extension methods that let code holding an IElrivioSession, a plain XPO Session, a UnitOfWork,
 * an IObjectSpace or an IDataLayer reach XPO operations, mostly by forwarding to the wrapped
 * Session. The methods with their own logic cover moving an object between sessions (nested units
 * of work, unrelated sessions, disposed sources), deleting rows with generated statements after
 * counting them, sending modification statements in batches, deciding whether a session is
 * disposed, and parsing or validating criteria. Several query methods turn a null criterion into
 * the match-all "True" and a null sorting into an empty SortingCollection before calling XPO.
 * Invalid input is mostly reported by ElrivioArgumentException helpers, ArgumentNullException or
 * InvalidOperationException; the GetClassInfoSafely overloads return null instead.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Generators;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Data.Filtering;
using VELTETOR.Enterprise.Xpo.Services;
using VELTETOR.Utils;
using System.Collections;
using System.Linq.Expressions;
using XPOQueryables = DevExpress.Xpo.XPQueryExtensions;

namespace VELTETOR.Enterprise {
    public static class SessionExtension {

        /// <summary>
        /// Column name XPO uses for the deferred-deletion marker of a stored row.
        /// </summary>
        public const string GCRECORD_FIELD_NAME = "GCRecord";

        public const string GCRECORD_COPY_FIELD_NAME = "GCRecordCopy";

        /// <summary>
        /// Lazily yields pending changes: first every non-null object queued for saving, then every
        /// non-null object queued for deletion. Neither collection is read until enumeration
        /// starts, so the result reflects the session at that moment rather than when the method
        /// was called, and enumerating twice reads both lists again.
        /// </summary>
        public static IEnumerable<object> GetChangedObjects(this IElrivioSession session)
        {
            // Goes through the GetObjectsToSave extension below, which returns XPO's collection
            // unchanged, so the null filtering happens only here.
            foreach (var obj in GetObjectsToSave(session))
            {
                if (obj != null)
                {
                    yield return obj;
                }
            }

            foreach (var obj in session.Session.GetObjectsToDelete())
            {
                if (obj != null)
                {
                    yield return obj;
                }
            }
        }

        /// <summary>
        /// Filters the combined save-then-delete sequence to T; objects of other types are skipped
        /// without error and the order is kept.
        /// </summary>
        public static IEnumerable<T> GetChangedObjects<T>(this IElrivioSession session) where T : class {
            foreach (var obj in session.GetChangedObjects()) {
                if (obj is T cobj) {
                    yield return cobj;
                }
            }
        }

        /// <summary>
        /// Returns XPO's own pending-save collection, without the null filtering that
        /// GetChangedObjects applies.
        /// </summary>
        public static ICollection GetObjectsToSave(this IElrivioSession session) {
            return session.Session.GetObjectsToSave();
        }

        /// <summary>
        /// OfType both filters to T and drops null entries, since a null reference never passes the
        /// type test.
        /// </summary>
        public static IEnumerable<T> GetObjectsToSave<T>(this IElrivioSession session) where T : class {
            return session.Session.GetObjectsToSave().OfType<T>();
        }

        /// <summary>
        /// This ExecuteNonQuery overload and the ExecuteQuery and ExecuteScalar overloads below
        /// pass their arguments to the wrapped Session unchanged, so parameter binding, the
        /// returned value and any exception all come from XPO.
        /// </summary>
        public static int ExecuteNonQuery(this IElrivioSession session, String sql, object[] parameterValues) {
            return session.Session.ExecuteNonQuery(sql, parameterValues);
        }

        public static int ExecuteNonQuery(this IElrivioSession session, String sql) {
            return session.Session.ExecuteNonQuery(sql);
        }

        public static int ExecuteNonQuery(this IElrivioSession session, String sql, string[] parameterNames, object[] parameterValues) {
            return session.Session.ExecuteNonQuery(sql, parameterNames, parameterValues);
        }

        public static int ExecuteNonQuery(this IElrivioSession session, String sql, string[] parameterNames, DevExpress.Xpo.DB.QueryParameterCollection parameters) {
            return session.Session.ExecuteNonQuery(sql, parameterNames, parameters);
        }

        public static int ExecuteNonQuery(this IElrivioSession session, String sql, DevExpress.Xpo.DB.QueryParameterCollection parameters) {
            return session.Session.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// Each async overload takes the CancellationToken last with a default value, so callers
        /// can omit it, and hands it on to the Session method.
        /// </summary>
        public static Task<int> ExecuteNonQueryAsync(this IElrivioSession session, String sql, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteNonQueryAsync(sql, cancellationToken);
        }

        /// <summary>
        /// The Session overload with parameter names takes the token as its first argument, so it
        /// is moved to the front here while this method keeps it last like its siblings.
        /// </summary>
        public static Task<int> ExecuteNonQueryAsync(this IElrivioSession session, String sql, string[] parameterNames, object[] parameterValues, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteNonQueryAsync(cancellationToken, sql, parameterNames, parameterValues);
        }

        /// <summary>
        /// Same reordering of the token as the overload above, for a QueryParameterCollection.
        /// </summary>
        public static Task<int> ExecuteNonQueryAsync(this IElrivioSession session, String sql, string[] parameterNames, DevExpress.Xpo.DB.QueryParameterCollection parameters, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteNonQueryAsync(cancellationToken, sql, parameterNames, parameters);
        }

        /// <summary>
        /// This Session overload takes the token last, so the arguments pass in their given order.
        /// </summary>
        public static Task<int> ExecuteNonQueryAsync(this IElrivioSession session, String sql, DevExpress.Xpo.DB.QueryParameterCollection parameters, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteNonQueryAsync(sql, parameters, cancellationToken);
        }

        public static Task<int> ExecuteNonQueryAsync(this IElrivioSession session, String sql, object[] parameterValues, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteNonQueryAsync(sql, parameterValues, cancellationToken);
        }

        public static DevExpress.Xpo.DB.SelectedData ExecuteQuery(this IElrivioSession session, String sql) {
            return session.Session.ExecuteQuery(sql);
        }

        public static DevExpress.Xpo.DB.SelectedData ExecuteQuery(this IElrivioSession session, String sql, string[] parameterNames, object[] parameterValues) {
            return session.Session.ExecuteQuery(sql, parameterNames, parameterValues);
        }

        public static DevExpress.Xpo.DB.SelectedData ExecuteQuery(this IElrivioSession session, String sql, string[] parameterNames, DevExpress.Xpo.DB.QueryParameterCollection parameters) {
            return session.Session.ExecuteQuery(sql, parameterNames, parameters);
        }

        public static DevExpress.Xpo.DB.SelectedData ExecuteQuery(this IElrivioSession session, String sql, DevExpress.Xpo.DB.QueryParameterCollection parameters) {
            return session.Session.ExecuteQuery(sql, parameters);
        }

        public static DevExpress.Xpo.DB.SelectedData ExecuteQuery(this IElrivioSession session, String sql, object[] parameterValues) {
            return session.Session.ExecuteQuery(sql, parameterValues);
        }

        /// <summary>
        /// The ExecuteQueryAsync overloads all pass the token last, matching the order Session
        /// expects for these calls.
        /// </summary>
        public static Task<DevExpress.Xpo.DB.SelectedData> ExecuteQueryAsync(this IElrivioSession session, String sql, object[] parameterValues, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteQueryAsync(sql, parameterValues, cancellationToken);
        }

        public static Task<DevExpress.Xpo.DB.SelectedData> ExecuteQueryAsync(this IElrivioSession session, String sql, DevExpress.Xpo.DB.QueryParameterCollection parameters, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteQueryAsync(sql, parameters, cancellationToken);
        }

        public static Task<DevExpress.Xpo.DB.SelectedData> ExecuteQueryAsync(this IElrivioSession session, String sql, string[] parameterNames, object[] parameterValues, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteQueryAsync(sql, parameterNames, parameterValues, cancellationToken);
        }

        public static Task<DevExpress.Xpo.DB.SelectedData> ExecuteQueryAsync(this IElrivioSession session, String sql, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteQueryAsync(sql, cancellationToken);
        }

        public static Task<DevExpress.Xpo.DB.SelectedData> ExecuteQueryAsync(this IElrivioSession session, String sql, string[] parameterNames, DevExpress.Xpo.DB.QueryParameterCollection parameters, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteQueryAsync(sql, parameterNames, parameters, cancellationToken);
        }

        /// <summary>
        /// Returns the scalar as an untyped object; callers cast it to the expected type
        /// themselves.
        /// </summary>
        public static object ExecuteScalar(this IElrivioSession session, String sql, string[] parameterNames, object[] parameterValues) {
            return session.Session.ExecuteScalar(sql, parameterNames, parameterValues);
        }

        public static object ExecuteScalar(this IElrivioSession session, String sql) {
            return session.Session.ExecuteScalar(sql);
        }

        public static object ExecuteScalar(this IElrivioSession session, String sql, object[] parameterValues) {
            return session.Session.ExecuteScalar(sql, parameterValues);
        }

        public static object ExecuteScalar(this IElrivioSession session, String sql, DevExpress.Xpo.DB.QueryParameterCollection parameters) {
            return session.Session.ExecuteScalar(sql, parameters);
        }

        public static object ExecuteScalar(this IElrivioSession session, String sql, string[] parameterNames, DevExpress.Xpo.DB.QueryParameterCollection parameters) {
            return session.Session.ExecuteScalar(sql, parameterNames, parameters);
        }

        public static Task<object> ExecuteScalarAsync(this IElrivioSession session, String sql, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteScalarAsync(sql, cancellationToken);
        }

        public static Task<object> ExecuteScalarAsync(this IElrivioSession session, String sql, string[] parameterNames, object[] parameterValues, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteScalarAsync(sql, parameterNames, parameterValues, cancellationToken);
        }

        public static Task<object> ExecuteScalarAsync(this IElrivioSession session, String sql, string[] parameterNames, DevExpress.Xpo.DB.QueryParameterCollection parameters, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteScalarAsync(sql, parameterNames, parameters, cancellationToken);
        }

        public static Task<object> ExecuteScalarAsync(this IElrivioSession session, String sql, DevExpress.Xpo.DB.QueryParameterCollection parameters, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteScalarAsync(sql, parameters, cancellationToken);
        }

        public static Task<object> ExecuteScalarAsync(this IElrivioSession session, String sql, object[] parameterValues, CancellationToken cancellationToken = default) {
            return session.Session.ExecuteScalarAsync(sql, parameterValues, cancellationToken);
        }

        /// <summary>
        /// Casts a plain XPO Session to IElrivioSession; ThrowIfNotType raises when the session
        /// does not implement that interface.
        /// </summary>
        public static IElrivioSession ToElrivioSession(this Session session) {
            return ElrivioArgumentException.ThrowIfNotType<IElrivioSession>(session, nameof(session));
        }

        /// <summary>
        /// Same cast-based check for a UnitOfWork that must implement IElrivioUnitOfWork.
        /// </summary>
        public static IElrivioUnitOfWork ToElrivioUnitOfWork(this UnitOfWork unitOfWork) {
            return ElrivioArgumentException.ThrowIfNotType<IElrivioUnitOfWork>(unitOfWork, nameof(unitOfWork));
        }

        /// <summary>
        /// Uses the session's own IsUnitOfWork test rather than a type cast; a null session fails
        /// in ThrowIfNull and a false answer becomes InvalidOperationException.
        /// </summary>
        public static IElrivioUnitOfWork ToElrivioUnitOfWork(this IElrivioSession session) {
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));
            if (session.IsUnitOfWork(out IElrivioUnitOfWork result)) {
                return result;
            }
            throw new InvalidOperationException($"Provided session ({session}) doesn't implement the 'IElrivioUnitOfWork' interface. Current operation can't be completed.");
        }

        /// <summary>
        /// Cast-based check that an XAF IObjectSpace implements IElrivioObjectSpace.
        /// </summary>
        public static IElrivioObjectSpace ToElrivioObjectSpace(this IObjectSpace objectSpace) {
            return ElrivioArgumentException.ThrowIfNotType<IElrivioObjectSpace>(objectSpace, nameof(objectSpace));
        }

        /// <summary>
        /// Resolves the XPClassInfo for the type from the session dictionary and delegates to the
        /// classInfo overload; when the dictionary returns null, InvalidOperationException naming
        /// the type is thrown.
        /// </summary>
        public static Boolean AnyRecordExists(this IElrivioSession session, Type type, CriteriaOperator criteria = null) {
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));

            XPClassInfo classInfo = session.Dictionary.GetClassInfo(type);
            if (classInfo != null) {
                return AnyRecordExists(session, classInfo, criteria);
            }
            throw new InvalidOperationException($"Typ business objektu nebyl v rámci datové vrstvy nalezen ! Typ: {type.FullName}");
        }

        /// <summary>
        /// Checks existence cheaply: a view selecting a single column with TopReturnedRecords set
        /// to 1, so at most one row is fetched and Count is 0 or 1. A null criteria leaves the view
        /// unfiltered, so any stored row of the class makes the answer true.
        /// </summary>
        public static Boolean AnyRecordExists(this IElrivioSession session, XPClassInfo classInfo, CriteriaOperator criteria = null) {
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));
            ElrivioArgumentException.ThrowIfNull(classInfo, nameof(classInfo));

            // The key property is preferred; a class without one falls back to its first
            // persistent property so the view still selects some column.
            XPMemberInfo keyMember = classInfo.KeyProperty ?? classInfo.PersistentProperties.OfType<XPMemberInfo>().FirstOrDefault();
            using (ElrivioXPView view = new ElrivioXPView(session, classInfo)) {
                view.AddProperty(keyMember.Name);
                view.TopReturnedRecords = 1;
                if (criteria != null) {
                    view.Criteria = criteria;
                }
                return view.Count > 0;
            }
        }

        /// <summary>
        /// Both ParseCriteria overloads delegate to XpoObjectInCriteriaProcessingHelper with the
        /// underlying Session; this one reports the parsed parameter operands through the out
        /// array, the next one takes the parameter values from its caller.
        /// </summary>
        public static CriteriaOperator ParseCriteria(this IElrivioSession session, string stringCriteria, out OperandValue[] criteriaParametersList) {
            return XpoObjectInCriteriaProcessingHelper.ParseCriteria(session.Session, stringCriteria, out criteriaParametersList);
        }

        public static CriteriaOperator ParseCriteria(this IElrivioSession session, string stringCriteria, params object[] parameters) {
            return XpoObjectInCriteriaProcessingHelper.ParseCriteria(session.Session, stringCriteria, parameters);
        }

        #region IAuditingService

        [Obsolete("Konzultovat s MK v pripade ze je tato metoda potreba")]
        public static void DisableAuditingForCurrentSession(this IElrivioSession session) {
            session.UnregisterService<IAuditingService>();
        }

        #endregion

        #region DeleteByDirectSql

        /// <summary>
        /// Generic entry point; T is constrained to IXPObject and routed through the Type overload.
        /// </summary>
        public static Task<int> DeleteByDirectSqlAsync<T>(this IElrivioSession session, CriteriaOperator criteria, CancellationToken cancellationToken = default) where T : IXPObject {
            return session.DeleteByDirectSqlAsync(typeof(T), criteria, cancellationToken);
        }

        /// <summary>
        /// GetClassInfoSafely returns null for a type that does not derive from PersistentBase, and
        /// that null is turned into InvalidOperationException here before any query runs.
        /// </summary>
        public static Task<int> DeleteByDirectSqlAsync(this IElrivioSession session, Type persistentType, CriteriaOperator criteria, CancellationToken cancellationToken = default) {
            XPClassInfo classInfo = session.GetClassInfoSafely(persistentType);
            if (classInfo == null) {
                throw new InvalidOperationException($"ClassInfo for Type {persistentType.FullName} does not exists !");
            }
            return session.DeleteByDirectSqlAsync(classInfo, criteria, cancellationToken);
        }

        /// <summary>
        /// Deletes matching rows with generated delete statements sent straight to the data layer,
        /// without loading the objects into the session. The class must carry
        /// DeleteByDirectSqlEnabledAttribute with IsEnabled true; a missing attribute and a
        /// disabled one are rejected the same way, before anything touches the database.
        /// </summary>
        public static async Task<int> DeleteByDirectSqlAsync(this IElrivioSession session, XPClassInfo classInfo, CriteriaOperator criteria, CancellationToken cancellationToken = default) {
            ElrivioArgumentException.ThrowIfNull(classInfo, nameof(classInfo));

            DeleteByDirectSqlEnabledAttribute attr = classInfo.FindAttributeInfo(typeof(DeleteByDirectSqlEnabledAttribute)) as DeleteByDirectSqlEnabledAttribute;
            if (attr == null || !attr.IsEnabled) {
                throw new InvalidOperationException($"Type {classInfo.FullName} does not have attribute DeleteByDirectSqlEnabledAttribute set on true !");
            }

            // A null criteria becomes the literal "True", which matches every row, so calling
            // without criteria deletes every row of the class.
            if (criteria == null) {
                criteria = CriteriaOperator.Parse("True", Array.Empty<Object>());
            }

            BatchWideDataHolder4Modification batchWideData = new BatchWideDataHolder4Modification(session.Session);

            // Counts the matching rows first with a Count() aggregate; this number is both stamped
            // on the statements and returned. Example: a criteria matching 42 rows gives each
            // generated statement RecordsAffected = 42 and the method returns 42.
            Int32 affectedRecords = (Int32)(await session.Session.EvaluateAsync(classInfo, CriteriaOperator.Parse("Count()", Array.Empty<Object>()), criteria, cancellationToken));

            // Wraps the criteria in the criteria-set form that DeleteQueryGenerator accepts.
            ObjectGeneratorCriteriaSet commonCriteriaSet = ObjectGeneratorCriteriaSet.GetCommonCriteriaSet(criteria);
            var modifications = DeleteQueryGenerator.GenerateDelete(classInfo, commonCriteriaSet, batchWideData);
            foreach (var mod in modifications) {
                mod.RecordsAffected = affectedRecords;
            }
            var modificationsArray = modifications.ToArray();

            // Goes through the ModifyDataAsync extension below, which uses the data layer's async
            // API when it has one and otherwise runs the synchronous ModifyData on a thread-pool
            // task.
            await session.DataLayer.ModifyDataAsync(modificationsArray);

            return affectedRecords;
        }

        #endregion ///DeleteByDirectSql

        #region Guards

        /// <summary>
        /// Throws unless obj is a non-null ISessionProvider; nothing is returned, so callers cast
        /// afterwards.
        /// </summary>
        public static void GuardSessionProvider(this Object obj) {
            if (obj == null) {
                throw new ArgumentNullException(nameof(obj), $"Argument '{nameof(obj)}' of the 'SessionExtension.GuardSessionProvider' method can not be NULL.");
            }
            if (obj is not ISessionProvider) {
                throw new InvalidOperationException($"Provided object ({obj}) does not implement ISessionProvided interface. Current operation can not be completed.");
            }
        }

        [Obsolete("Pouzijte metodu ToElrivioSession()")]
        public static IElrivioSession GuardElrivioSession(this Session session) {
            if (session == null) {
                throw new ArgumentNullException(nameof(session), $"Argument '{nameof(session)}' of the 'SessionExtension.GuardAdvancedUnitOfWork' method can't be NULL.");
            }
            IElrivioSession result = session as IElrivioSession;
            if (result != null) {
                return result;
            }
            throw new InvalidOperationException($"Provided session ({session}) doesn't implement the 'IElrivioSession' interface. Current operation can't be completed.");
        }

        [Obsolete("Pouzijte metodu ToElrivioUnitOfWork()")]
        public static IElrivioUnitOfWork GuardElrivioUnitOfWork(this Session session) {
            if (session == null) {
                throw new ArgumentNullException(nameof(session), $"Argument '{nameof(session)}' of the 'SessionExtension.GuardAdvancedUnitOfWork' method can't be NULL.");
            }
            IElrivioUnitOfWork result = session as IElrivioUnitOfWork;
            if (result != null) {
                return result;
            }
            throw new InvalidOperationException($"Provided session ({session}) doesn't implement the 'IElrivioUnitOfWork' interface. Current operation can't be completed.");
        }

        [Obsolete("Pouzijte metodu ToElrivioUnitOfWork()")]
        public static IElrivioUnitOfWork GuardElrivioUnitOfWork(this IElrivioSession session) {
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));
            if (session.IsUnitOfWork(out IElrivioUnitOfWork result)) {
                return result;
            }
            throw new InvalidOperationException($"Provided session ({session}) doesn't implement the 'IElrivioUnitOfWork' interface. Current operation can't be completed.");
        }

        /// <summary>
        /// Only a null check; the argument is returned as is.
        /// </summary>
        public static IElrivioUnitOfWork GuardElrivioUnitOfWork(this IElrivioUnitOfWork uow) {
            ElrivioArgumentException.ThrowIfNull(uow, nameof(uow));
            return uow;
        }

        /// <summary>
        /// Reads IsDisposed from the provider's unit of work; both the provider and its
        /// ElrivioUnitOfWork must be non-null or ThrowIfNull raises.
        /// </summary>
        private static Boolean IsSessionDisposed(this IElrivioUnitOfWorkProvider unitOfWorkProvider) {
            ElrivioArgumentException.ThrowIfNull(unitOfWorkProvider, nameof(unitOfWorkProvider));
            ElrivioArgumentException.ThrowIfNull(unitOfWorkProvider.ElrivioUnitOfWork, "unitOfWorkProvider.ElrivioUnitOfWork");
            return unitOfWorkProvider.ElrivioUnitOfWork.IsDisposed;
        }

        /// <summary>
        /// Prefers the object's own unit of work flag; an object with no unit of work is judged by
        /// the session returned from GetSession, tested through the public overload.
        /// </summary>
        private static Boolean IsSessionDisposed(this IXpoPersistentObject persistentObject) {
            ElrivioArgumentException.ThrowIfNull(persistentObject, nameof(persistentObject));
            if (persistentObject.ElrivioUnitOfWork != null) {
                return persistentObject.ElrivioUnitOfWork.IsDisposed;
            }
            return persistentObject.GetSession().IsSessionDisposed();
        }

        /// <summary>
        /// Picks the most specific test in a fixed order: persistent objects first, then
        /// unit-of-work providers that actually have a unit of work, then a raw Session, which
        /// counts as disposed when its DataLayer is null, and finally any other provider, which is
        /// judged by the Session it exposes.
        /// </summary>
        public static Boolean IsSessionDisposed(this ISessionProvider sessionProvider) {
            if (sessionProvider == null) {
                throw new ArgumentNullException(nameof(sessionProvider), $"Argument '{nameof(sessionProvider)}' of the 'SessionExtension.IsDisposed' method can not be NULL.");
            }
            try {
                if (sessionProvider is IXpoPersistentObject persistentObject) {
                    return persistentObject.IsSessionDisposed();
                } else if (sessionProvider is IElrivioUnitOfWorkProvider elrivioUnitOfWorkProvider && elrivioUnitOfWorkProvider.ElrivioUnitOfWork != null) {
                    return elrivioUnitOfWorkProvider.IsSessionDisposed();
                } else if (sessionProvider is Session session) {
                    return session.DataLayer == null;
                } else {
                    // The exposed Session re-enters this method and ends in the DataLayer test
                    // above.
                    return sessionProvider.Session.IsSessionDisposed();
                }
            } catch (ObjectDisposedException) {
                return true;
            } catch {
                throw;
            }
        }

        #endregion Guards

        #region Nested session support

        /// <summary>
        /// Returns null for a null object. Any object that is not an ElrivioBaseObject throws.
        /// </summary>
        public static T GetObjectFromUnknownType<T>(this Session session, T obj) where T : class {
            // The session check comes first, so a null session throws even when obj is null.
            if (session == null) {
                throw new ArgumentNullException(nameof(session), $"Argument '{nameof(session)}' of the 'SessionExtension.GetObject' method can not be NULL.");
            }
            if (obj == null) {
                return null;
            }
            ElrivioBaseObject elrivioObj = ElrivioArgumentException.ThrowIfNotType<ElrivioBaseObject>(obj, nameof(obj));

            // The resolved object is cast back with as, so a result that is not a T comes back as
            // null.
            return session.GetObject(elrivioObj) as T;
        }

        /// <summary>
        /// Untyped twin of the method above with the same null and type rules.
        /// </summary>
        public static Object GetObjectFromUnknownType(this Session session, Object obj) {
            if (session == null) {
                throw new ArgumentNullException(nameof(session), $"Argument '{nameof(session)}' of the 'SessionExtension.GetObject' method can not be NULL.");
            }
            if (obj == null) {
                return null;
            }
            ElrivioBaseObject elrivioObj = ElrivioArgumentException.ThrowIfNotType<ElrivioBaseObject>(obj, nameof(obj));

            return session.GetObject(elrivioObj);
        }

        /// <summary>
        /// Resolves the object against the wrapped XPO Session with the rules of the Session
        /// overload.
        /// </summary>
        public static T GetObject<T>(this IElrivioSession session, T obj) where T : ElrivioBaseObject {
            return session.Session.GetObject(obj);
        }

        /// <summary>
        /// Returns the instance of obj that belongs to session. While obj's owning session is
        /// alive, the relation between that session and the target picks the lookup; once it is
        /// disposed, only the object's key or in-memory identity can be used. A null obj returns
        /// default(T) without touching either session.
        /// </summary>
        public static T GetObject<T>(this Session session, T obj) where T : ElrivioBaseObject {
            if (session == null) {
                throw new ArgumentNullException(nameof(session), $"Argument '{nameof(session)}' of the 'SessionExtension.GetObject' method can not be NULL.");
            }
            T result = default;
            if (obj == null) {
                return result;
            }
            // obj.ElrivioSession is the session that owns obj, not the target session.
            if (!obj.ElrivioSession.IsDisposed) {
                //// Puvodni ORM = vse v norme
                if (obj.ElrivioSession.Session == session) {
                    // Same session: the object is already valid here and is returned without any
                    // lookup.
                    return obj;
                } else if (obj.ElrivioSession.IsNestedUnitOfWork(out IElrivioNestedUnitOfWork objNestedUow) && objNestedUow.ParentUnitOfWork.Session == session) {
                    //// Objekt pochazi z NestedUOW a je pozadovan v jeho rodici
                    result = objNestedUow.GetParentObject(obj);
                    // GetParentObject gives null for an object created inside the nested unit of
                    // work and not yet committed, since the parent session has no copy of it.
                    if (result == null) {
                        throw new InvalidOperationException($"Newly created object {obj} from NestedUnitOfWork ({obj.ElrivioSession.Session}) can not be moved to (retrieved from) its parent Session ({session}). NestedUnitOfWork must be commited first to make newly created object available in its parent session.");
                    }
                } else if (session is NestedUnitOfWork nestedUnitOfWork && nestedUnitOfWork.Parent == obj.ElrivioSession.Session) {
                    //// Objekt pochazi z jineho session nez NestedUOW-> hledame referenci v samotnem NestedUOW.
                    result = nestedUnitOfWork.GetNestedObject(obj);
                    // Reverse direction: the target is a nested unit of work directly under obj's
                    // session, so a null nested copy is treated as an inconsistency and reported.
                    if (result == null) {
                        throw new InvalidOperationException($"Every NestedUnitOfWork ({obj.ElrivioSession.Session}) shoudld be able to retrieve object from it's Parent UnitOfWork ({session}). Object: {obj}");
                    }
                } else {
                    //// Objekt mimo rozsah NestedUOW -> Nalezeni objektu v celem datovem sloji
                    var key = obj.ClassInfo.KeyProperty.GetValue(obj);
                    // Unrelated sessions: the object is reloaded in the target by its key value,
                    // which works only for stored rows. Example: an object with key 17 owned by
                    // session A is fetched in session B with GetObjectByKey(classInfo, 17); a new
                    // unsaved object yields null and the exception below.
                    result = (T)session.GetObjectByKey(obj.ClassInfo, key);
                    if (result == null) {
                        throw new InvalidOperationException($"Newly created object {obj} from Session ({obj.ElrivioSession.Session}) can not be moved to Session ({session}). The object must exist in the database so that it can be loaded into the second Session.");
                    }
                }
            } else {
                //// Original session has been disposed
                if (obj.IsNewObject) {
                    // Owning session disposed and object never saved: no stored row exists, so the
                    // target's in-memory objects are searched for one with the same
                    // SessionIdentificator metadata.
                    result = session.ToElrivioDataAccessor().FindObjectInMemory<T>(x => x.ElrivioObjectMetadata.SessionIdentificator == obj.ElrivioObjectMetadata.SessionIdentificator, true);
                } else {
                    var key = obj.ClassInfo.KeyProperty.GetValue(obj);
                    // A saved object from a disposed session is reloaded by key; a null result is
                    // left to the shared check below.
                    result = (T)session.GetObjectByKey(obj.ClassInfo, key);
                }
            }
            // Catches a null from either disposed-session branch; the live-session branches have
            // already thrown their own messages or returned.
            if (result == null) {
                throw new InvalidOperationException($"Object {obj} could not be found within the target Sesssion. The source object may not yet exist in the database.");
            }
            return result;
        }

        #endregion Nested session support

        #region Vylepsene metody

        /// <summary>
        /// Linear scan of all dictionary classes comparing FullName exactly and case-sensitively;
        /// returns the first match, or null when no class matches.
        /// </summary>
        public static XPClassInfo FindXPClassInfo(this Session session, String fullNameType) {
            XPClassInfo result = null;
            foreach (var cls in session.Dictionary.Classes) {
                if (cls is XPClassInfo xpCls && xpCls.FullName == fullNameType) {
                    result = xpCls;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Loads at most two objects of the type with no criteria, which is enough to tell exactly
        /// one from none or from more than one without reading the whole table. With three stored
        /// objects the count seen is 2, so the message reports 2, not 3.
        /// </summary>
        public static Object Single(this Session session, Type type) {
            XPCollection object_list = new XPCollection(session, type);
            object_list.TopReturnedObjects = 2;
            object_list.LoadingEnabled = true;
            if (object_list.Count != 1) {
                throw new InvalidOperationException($"Method 'Single' must return 1 object. Returned object count: {object_list.Count}, Object Type: {type.FullName}");
            }
            return object_list[0];
        }

        /// <summary>
        /// Casts the object created by the Type overload to T.
        /// </summary>
        public static T CreateNewObject<T>(this IElrivioSession session, Dictionary<String, Object> properties = null) where T : ElrivioBaseObject {
            return (T)session.CreateNewObject(typeof(T), properties);
        }

        /// <summary>
        /// Creates the object through the class info in the underlying Session, then assigns each
        /// dictionary entry by member name through the type info. A null or empty dictionary leaves
        /// the values the constructor set. Example: {"Name": "A"} assigns Name = "A" right after
        /// construction.
        /// </summary>
        public static ElrivioBaseObject CreateNewObject(this IElrivioSession session, Type type, Dictionary<String, Object> properties = null) {
            ElrivioBaseObject result = session.GetClassInfo(type).CreateNewObject(session.Session) as ElrivioBaseObject;
            if (properties != null && properties.Count > 0) {
                foreach (var tuple in properties) {
                    result.TypeInfo.FindMember(tuple.Key, true).SetValue(result, tuple.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// Follows ParentUnitOfWork links until reaching a session that is not a nested unit of
        /// work. Example: nested N2 inside nested N1 inside root R visits N2, N1, R and returns R;
        /// a non-nested session returns itself. A nested unit of work without a parent stops the
        /// walk with InvalidOperationException.
        /// </summary>
        public static IElrivioSession GetRootSession(this IElrivioSession session) {
            ArgumentNullException.ThrowIfNull(session);

            var unitOfWork = session;
            while (unitOfWork.IsNestedUnitOfWork(out var nestedUow)) {
                if (nestedUow.ParentUnitOfWork is null) {
                    throw new InvalidOperationException($"IElrivioNestedUnitOfWork {nestedUow} does not have a ParentUnitOfWork!");
                } else {
                    unitOfWork = nestedUow.ParentUnitOfWork;
                }
            }

            return unitOfWork;
        }

        /// <summary>
        /// Goes up one level only: a NestedUnitOfWork yields its Parent and any other session
        /// yields itself; GetRootSession reaches the top of deeper chains.
        /// </summary>
        public static Session GetParentSession(this Session session) {
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));

            var parentSession = session;
            if (parentSession is NestedUnitOfWork nestedUnitOfWork) {
                if (nestedUnitOfWork.Parent is null) {
                    throw new InvalidOperationException($"NestedUnitOfWork '{nestedUnitOfWork}' does not have a Parent session!");
                } else {
                    parentSession = nestedUnitOfWork.Parent;
                }
            }

            return parentSession;
        }

        [Obsolete("Use IElrivioSession instead of DX Session")]
        public static XPClassInfo GetClassInfoSafely(this Session session, Type targetType) {
            if (targetType != null && typeof(PersistentBase).IsAssignableFrom(targetType))
                return session.GetClassInfo(targetType);
            else
                return null;
        }

        /// <summary>
        /// Same rule for an IElrivioSession: only PersistentBase types reach GetClassInfo.
        /// </summary>
        public static XPClassInfo GetClassInfoSafely(this IElrivioSession session, Type targetType) {
            if (targetType != null && typeof(PersistentBase).IsAssignableFrom(targetType))
                return session.GetClassInfo(targetType);
            else
                return null;
        }

        /// <summary>
        /// Reads ClassInfo straight from the instance, so no type lookup happens; null and
        /// non-PersistentBase objects give null.
        /// </summary>
        public static XPClassInfo GetClassInfoSafely(this IElrivioSession session, Object obj) {
            if (obj is PersistentBase pbObj)
                return pbObj.ClassInfo;
            else
                return null;
        }

        [Obsolete("Use IElrivioSession instead of DX Session")]
        public static XPClassInfo GetClassInfoSafely(this Session session, Object obj) {
            if (obj is PersistentBase pbObj)
                return pbObj.ClassInfo;
            else
                return null;
        }

        /// <summary>
        /// Builds "&lt;full type name&gt;.&lt;entityName&gt;" from obj's runtime type. Example: an
        /// instance of Shop.Order with "Total" gives "Shop.Order.Total". Both arguments are
        /// required, and a whitespace-only name counts as missing.
        /// </summary>
        public static String GetClassEntityPath(this Object obj, String entityName) {
            if (obj == null) {
                throw new ArgumentNullException(nameof(obj), $"Argument '{nameof(obj)}' can not be NULL.");
            }
            if (String.IsNullOrWhiteSpace(entityName)) {
                throw new ArgumentNullException(nameof(entityName), $"Argument '{nameof(entityName)}' can not be NULL or whitespace.");
            }
            return obj.GetType().FullName + "." + entityName;
        }

        /// <summary>
        /// The FindObject overloads forward to the Session; selectDeleted defaults to false, so
        /// deferred-deleted objects are left out unless requested.
        /// </summary>
        public static Object FindObject(this IElrivioSession session, Type classType, CriteriaOperator criteria, Boolean selectDeleted = false) {
            return session.Session.FindObject(classType, criteria, selectDeleted);
        }

        public static Object FindObject(this IElrivioSession session, XPClassInfo classInfo, CriteriaOperator criteria, Boolean selectDeleted = false) {
            return session.Session.FindObject(classInfo, criteria, selectDeleted);
        }

        public static Object FindObject(this IElrivioSession session, PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, XPClassInfo type, CriteriaOperator criteriaOperator, Boolean selectDeleted = false) {
            return session.Session.FindObject(criteriaEvaluationBehavior, type, criteriaOperator, selectDeleted);
        }

        public static T FindObject<T>(this IElrivioSession session, CriteriaOperator criteriaOperator, Boolean selectDeleted = false) {
            return session.Session.FindObject<T>(criteriaOperator, selectDeleted);
        }

        public static T FindObject<T>(this IElrivioSession session, PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, CriteriaOperator criteriaOperator) {
            return session.Session.FindObject<T>(criteriaEvaluationBehavior, criteriaOperator);
        }

        /// <summary>
        /// Empty or whitespace text returns null without parsing. A parse failure is rethrown by
        /// default; with throwExceptionOnInvalidCriteria false it is swallowed and null is
        /// returned, so the caller then sees the same null as for empty input.
        /// </summary>
        public static CriteriaOperator ParseCriteriaSafely(this Session session, String criteria, Boolean throwExceptionOnInvalidCriteria = true) {
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));
            CriteriaOperator result = null;
            if (!String.IsNullOrWhiteSpace(criteria)) {
                try {
                    result = XpoObjectInCriteriaProcessingHelper.ParseCriteria(session, criteria);
                } catch {
                    if (throwExceptionOnInvalidCriteria)
                        throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Parses the text, then validates the operator against objectType with CriteriaWrapper. A
        /// failure either propagates (throwException true) or is returned inside the result
        /// together with the operator, which is still null when parsing was what failed. Empty text
        /// is reported as valid with a null operator.
        /// </summary>
        public static CriteriaValidationResult ValidateCriteria(this Session session, Type objectType, String criteria, Boolean throwException = false) {
            CriteriaOperator criteriaOperator = null;
            if (!String.IsNullOrWhiteSpace(criteria)) {
                try {
                    criteriaOperator = XpoObjectInCriteriaProcessingHelper.ParseCriteria(session, criteria);
                    new CriteriaWrapper(objectType, criteriaOperator).Validate();
                } catch (Exception exc) {
                    if (throwException)
                        throw;

                    return new CriteriaValidationResult(criteria, objectType, exc, criteriaOperator);
                }
            }

            return new CriteriaValidationResult(criteria, objectType, null, criteriaOperator);
        }

        /// <summary>
        /// Same validation for a ready operator; the criteria text in the result comes from
        /// ToString, and a null operator counts as valid with null text.
        /// </summary>
        public static CriteriaValidationResult ValidateCriteria(this Session session, Type objectType, CriteriaOperator criteria, Boolean throwException = false) {
            if (criteria != null) {
                try {
                    new CriteriaWrapper(objectType, criteria).Validate();
                } catch (Exception exc) {
                    if (throwException)
                        throw;

                    return new CriteriaValidationResult(criteria.ToString(), objectType, exc, criteria);
                }
            }

            return new CriteriaValidationResult(criteria != null ? criteria.ToString() : null, objectType, null, criteria);
        }

        /// <summary>
        /// Resolves the class info for T, filters the loaded objects with OfType, and turns a null
        /// collection into an empty sequence; alwaysGetFromDataStore is passed through.
        /// </summary>
        public static IEnumerable<T> GetObjectsByKey<T>(this IElrivioSession session, ICollection ids, Boolean alwaysGetFromDataStore = false)
        {
            var classInfo = session.GetClassInfo<T>();
            var objects = session.Session.GetObjectsByKey(classInfo, ids, alwaysGetFromDataStore);

            return objects?.OfType<T>() ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Async form with the same filtering and null handling.
        /// </summary>
        public static async Task<IEnumerable<T>> GetObjectsByKeyAsync<T>(this IElrivioSession session, ICollection ids, Boolean alwaysGetFromDataStore = false)
        {
            var classInfo = session.GetClassInfo<T>();
            var objects = await session.Session.GetObjectsByKeyAsync(classInfo, ids, alwaysGetFromDataStore);

            return objects?.OfType<T>() ?? Enumerable.Empty<T>();
        }

        public static ICollection GetObjectsByKey(this IElrivioSession session, XPClassInfo classInfo, ICollection ids, Boolean alwaysGetFromDataStore = false) {
            return session.Session.GetObjectsByKey(classInfo, ids, alwaysGetFromDataStore);
        }

        public static Task<ICollection> GetObjectsByKeyAsync(this IElrivioSession session, XPClassInfo classInfo, ICollection ids, Boolean alwaysGetFromDataStore = false, CancellationToken cancellationToken = default) {
            return session.Session.GetObjectsByKeyAsync(classInfo, ids, alwaysGetFromDataStore, cancellationToken);
        }

        /// <summary>
        /// Sends statements in chunks of at most batchSize. When all fit, one call is made, reusing
        /// the collection when it is already an array. Otherwise statements are collected in order
        /// and flushed each time batchSize is reached, followed by a final partial batch. Example:
        /// 7 statements with batchSize 3 give calls with 3, 3 and 1. Empty input makes no call; a
        /// batchSize of 0 or less is rejected.
        /// </summary>
        public static async Task ModifyDataAsync(this IDataLayer dataLayer, Int32 batchSize, ICollection<ModificationStatement> statements) {
            ElrivioArgumentException.ThrowIfNull(statements, nameof(statements));
            ElrivioArgumentException.ThrowIfLesserOrEqualThan(batchSize, 0, nameof(batchSize));
            if (statements.Count > 0) {
                if (statements.Count <= batchSize) {
                    await dataLayer.ModifyDataAsync(statements as DevExpress.Xpo.DB.ModificationStatement[] ?? statements.ToArray()).ConfigureAwait(false);
                } else {
                    List<ModificationStatement> innerStatements = new List<ModificationStatement>();
                    foreach (ModificationStatement statement in statements) {
                        innerStatements.Add(statement);
                        if (innerStatements.Count == batchSize) {
                            // The IList overload copies the list into an array before the call, so
                            // clearing and reusing the list afterwards leaves the sent batch
                            // intact.
                            await dataLayer.ModifyDataAsync(innerStatements).ConfigureAwait(false);
                            innerStatements.Clear();
                        }
                    }
                    if (innerStatements.Count > 0) {
                        await dataLayer.ModifyDataAsync(innerStatements).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Synchronous twin with the same batching; each batch is copied with ToArray before the
        /// list is cleared for the next one.
        /// </summary>
        public static void ModifyData(this IDataLayer dataLayer, Int32 batchSize, ICollection<DevExpress.Xpo.DB.ModificationStatement> statements) {
            ElrivioArgumentException.ThrowIfNull(statements, nameof(statements));
            ElrivioArgumentException.ThrowIfLesserOrEqualThan(batchSize, 0, nameof(batchSize));
            if (statements.Count > 0) {
                if (statements.Count <= batchSize) {
                    dataLayer.ModifyData(statements as DevExpress.Xpo.DB.ModificationStatement[] ?? statements.ToArray());
                } else {
                    List<ModificationStatement> innerStatements = new List<ModificationStatement>();
                    foreach (ModificationStatement statement in statements) {
                        innerStatements.Add(statement);
                        if (innerStatements.Count == batchSize) {
                            dataLayer.ModifyData(innerStatements.ToArray());
                            innerStatements.Clear();
                        }
                    }
                    if (innerStatements.Count > 0) {
                        dataLayer.ModifyData(innerStatements.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Uses the layer's native async path when it implements IDataLayerAsync, passing
        /// CancellationToken.None; otherwise the synchronous ModifyData runs on a thread-pool task,
        /// so the caller gets a Task either way.
        /// </summary>
        public static Task<DevExpress.Xpo.DB.ModificationResult> ModifyDataAsync(this IDataLayer dataLayer, params ModificationStatement[] statements) {
            if (dataLayer is IDataLayerAsync asyncDataLayer) {
                return asyncDataLayer.ModifyDataAsync(CancellationToken.None, statements);
            } else {
                return Task.Run(() => {
                    return dataLayer.ModifyData(statements);
                });
            }
        }

        /// <summary>
        /// Copies the list into an array and uses the params overload above.
        /// </summary>
        public static Task<DevExpress.Xpo.DB.ModificationResult> ModifyDataAsync(this IDataLayer dataLayer, IList<ModificationStatement> statements) {
            return dataLayer.ModifyDataAsync(statements.ToArray());
        }

        public static void RollbackTransaction(this IElrivioSession session) {
            session.Session.RollbackTransaction();
        }

        /// <summary>
        /// The PreFetch and PreFetchAsync overloads forward the objects and property paths to the
        /// wrapped Session.
        /// </summary>
        public static void PreFetch(this IElrivioSession session, XPClassInfo classInfo, IEnumerable objects, params String[] propertyPaths) {
            session.Session.PreFetch(classInfo, objects, propertyPaths);
        }

        public static void PreFetch<T>(this IElrivioSession session, IEnumerable<T> objects, params String[] propertyPaths) where T : class {
            session.Session.PreFetch(objects, propertyPaths);
        }

        public static Task PreFetchAsync<T>(this IElrivioSession session, IEnumerable<T> objects, CancellationToken cancellationToken, params String[] propertyPaths) where T : class {
            return session.Session.PreFetchAsync(objects, cancellationToken, propertyPaths);
        }

        public static Task PreFetchAsync(this IElrivioSession session, XPClassInfo classInfo, IEnumerable objects, CancellationToken cancellationToken, params String[] propertyPaths) {
            return session.Session.PreFetchAsync(classInfo, objects, cancellationToken, propertyPaths);
        }

        /// <summary>
        /// Resolves the class info for T, delegates to the untyped overload, which fills in default
        /// criteria and sorting, and keeps only T instances in the array.
        /// </summary>
        public static T[] GetObjects<T>(this IElrivioSession session, CriteriaOperator criteria = null, SortingCollection sorting = null, Int32 skipSelectedRecords = 0, Int32 topSelectedRecords = 0, Boolean selectDeleted = false, Boolean force = false)
        {
            var classInfo = session.GetClassInfo<T>();
            return session.GetObjects(classInfo, criteria, sorting, skipSelectedRecords, topSelectedRecords, selectDeleted, force).OfType<T>().ToArray();
        }

        public static async Task<T[]> GetObjectsAsync<T>(this IElrivioSession session, CriteriaOperator criteria = null, SortingCollection sorting = null, Int32 skipSelectedRecords = 0, Int32 topSelectedRecords = 0, Boolean selectDeleted = false, Boolean force = false, CancellationToken cancellationToken = default)
        {
            var classInfo = session.GetClassInfo<T>();
            var result = await session.GetObjectsAsync(classInfo, criteria, sorting, skipSelectedRecords, topSelectedRecords, selectDeleted, force, cancellationToken);
            // A null collection from XPO becomes an empty array.
            return result?.OfType<T>().ToArray() ?? Array.Empty<T>();
        }

        /// <summary>
        /// A null criteria becomes "True", so every object of the class matches; a null sorting
        /// becomes an empty SortingCollection. The paging, deletion and force flags pass through
        /// unchanged.
        /// </summary>
        public static ICollection GetObjects(this IElrivioSession session, XPClassInfo classInfo, CriteriaOperator criteria = null, SortingCollection sorting = null, Int32 skipSelectedRecords = 0, Int32 topSelectedRecords = 0, Boolean selectDeleted = false, Boolean force = false) {
            if (criteria == null) {
                criteria = CriteriaOperator.Parse("True", Array.Empty<Object>());
            }
            if (sorting == null) {
                sorting = new SortingCollection();
            }
            return session.Session.GetObjects(classInfo, criteria, sorting, skipSelectedRecords, topSelectedRecords, selectDeleted, force);
        }

        /// <summary>
        /// Async form with the same defaults for criteria and sorting.
        /// </summary>
        public static Task<ICollection> GetObjectsAsync(this IElrivioSession session, XPClassInfo classInfo, CriteriaOperator criteria = null, SortingCollection sorting = null, Int32 skipSelectedRecords = 0, Int32 topSelectedRecords = 0, Boolean selectDeleted = false, Boolean force = false, CancellationToken cancellationToken = default) {
            if (criteria == null) {
                criteria = CriteriaOperator.Parse("True", Array.Empty<Object>());
            }
            if (sorting == null) {
                sorting = new SortingCollection();
            }
            return session.Session.GetObjectsAsync(classInfo, criteria, sorting, skipSelectedRecords, topSelectedRecords, selectDeleted, force, cancellationToken);
        }

        /// <summary>
        /// Query and QueryInTransaction build IQueryable roots through XPQueryExtensions on the
        /// wrapped Session.
        /// </summary>
        public static IQueryable<T> Query<T>(this IElrivioSession session) where T : class {
            return XPOQueryables.Query<T>(session.Session);
        }

        public static IQueryable<T> QueryInTransaction<T>(this IElrivioSession session) where T : class {
            return XPOQueryables.QueryInTransaction<T>(session.Session);
        }

        /// <summary>
        /// The Delete and Save overloads forward to the wrapped Session and add nothing of their
        /// own.
        /// </summary>
        public static void Delete(this IElrivioSession session, Object theObject) {
            session.Session.Delete(theObject);
        }

        public static void Delete(this IElrivioSession session, ICollection objects) {
            session.Session.Delete(objects);
        }

        public static Task DeleteAsync(this IElrivioSession session, Object theObject, CancellationToken cancellationToken = default) {
            return session.Session.DeleteAsync(theObject, cancellationToken);
        }

        public static Task DeleteAsync(this IElrivioSession session, ICollection objects, CancellationToken cancellationToken = default) {
            return session.Session.DeleteAsync(objects, cancellationToken);
        }

        public static void Save(this IElrivioSession session, Object obj) {
            session.Session.Save(obj);
        }

        public static void Save(this IElrivioSession session, ICollection objects) {
            session.Session.Save(objects);
        }

        public static Task SaveAsync(this IElrivioSession session, Object obj, CancellationToken cancellationToken = default) {
            return session.Session.SaveAsync(obj, cancellationToken);
        }

        public static Task SaveAsync(this IElrivioSession session, ICollection objects, CancellationToken cancellationToken = default) {
            return session.Session.SaveAsync(objects, cancellationToken);
        }
        #endregion Vylepsene metody

        #region Extenze pro obecne triedy

        [Obsolete("Pouzijte metodu ToElrivioObjectSpace()")]
        public static IElrivioObjectSpace GuardElrivioObjectSpace(this IObjectSpace objectSpace) {
            if (objectSpace is IElrivioObjectSpace os) {
                return os;
            }
            ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));
            throw new InvalidOperationException($"Provided IObjectSpace ({objectSpace}) doesn't implement the 'IEdObjectSpace' interface. Current operation can't be completed.");
        }

        [Obsolete("Pouzijte metodu ToElrivioObjectSpace()")]
        public static IElrivioObjectSpace GuardElrivioObjectSpace(this IElrivioObjectSpace objectSpace) {
            ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));
            return objectSpace;
        }

        /// <summary>
        /// The Evaluate overloads compute an expression over the objects matching criteria through
        /// the wrapped Session, as DeleteByDirectSqlAsync does with "Count()".
        /// </summary>
        public static Object Evaluate(this IElrivioSession session, XPClassInfo classInfo, CriteriaOperator expression, CriteriaOperator criteria) {
            return session.Session.Evaluate(classInfo, expression, criteria);
        }

        public static Object Evaluate(this IElrivioSession session, Type objectType, CriteriaOperator expression, CriteriaOperator criteria) {
            return session.Session.Evaluate(objectType, expression, criteria);
        }

        public static Object Evaluate<ClassType>(this IElrivioSession session, CriteriaOperator expression, CriteriaOperator criteria) {
            return session.Session.Evaluate<ClassType>(expression, criteria);
        }

        public static Task<object> EvaluateAsync(this IElrivioSession session, Type objectType, CriteriaOperator expression, CriteriaOperator criteria, CancellationToken cancellationToken = default) {
            return session.Session.EvaluateAsync(objectType, expression, criteria, cancellationToken);
        }

        public static Task<object> EvaluateAsync(this IElrivioSession session, XPClassInfo classInfo, CriteriaOperator expression, CriteriaOperator criteria, CancellationToken cancellationToken = default) {
            return session.Session.EvaluateAsync(classInfo, expression, criteria, cancellationToken);
        }

        /// <summary>
        /// Shortcut without construction or after-construction delegates.
        /// </summary>
        public static T FindOrCreateObjectInTransaction<T>(this IElrivioSession session, Expression<Func<T, Boolean>> predicate, params object[] queryContext) where T : ElrivioBaseObject {
            return session.FindOrCreateObjectInTransaction<T>(null, null, predicate, queryContext);
        }

        /// <summary>
        /// Looks up through FindObjectInTransaction first and builds a new object only when nothing
        /// matches. Construction uses the delegate when one is given; otherwise Activator calls T's
        /// constructor that takes the underlying Session, so T must declare one. The
        /// after-construction delegate runs only for new objects and its return value replaces the
        /// result, while found objects are returned untouched.
        /// </summary>
        public static T FindOrCreateObjectInTransaction<T>(this IElrivioSession dataAccessor, Func<IElrivioSession, T> objectConstructionDelegate, Func<T, T> afterConstructionDelegate, Expression<Func<T, Boolean>> predicate, params object[] queryContext) where T : ElrivioBaseObject {
            T result = dataAccessor.FindObjectInTransaction(predicate, queryContext);
            if (result == null) {
                if (objectConstructionDelegate != null) {
                    //// Pouzij delegovany konstruktor
                    result = objectConstructionDelegate(dataAccessor);
                } else {
                    //// Klasicky konstruktor instance
                    result = (T)Activator.CreateInstance(typeof(T), dataAccessor.Session);
                }
                if (afterConstructionDelegate != null) {
                    result = afterConstructionDelegate(result);
                }
            }
            return result;
        }

        #endregion Extenze pro obecne triedy
    }
}
