/*
 * Holds per-object bookkeeping for an ElrivioBaseObject owner. This covers a deleted flag worked
 * out on demand, a session-cache marker, the first session assigned, custom metadata created on
 * first request, a logger, and cached auditable name and alias strings. Most values are filled on
 * first read and kept until set again. MergeFrom carries only the session identifier, the stored
 * auditable name and the deleted flag over from another info.
 */
using VELTETOR.Utils.Metadata;
using VELTETOR.Utils.Logging;

using System;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Xpo.BusinessModelling.Base
{
	public class ElrivioBaseObjectInfo
    {
        /// <summary>
        /// Null means the deleted state has not been read yet; SetDeletedOptimizedInternal(null)
        /// forces a fresh read.
        /// </summary>
        [NonCloneable]
        bool? isDeletedOptimized;
        bool isStoredInSessionCache;

        ILogger _logger;
        Session innerSession;
        CustomMetadata _customData;
        string _storedAuditableName;
        string _cachedNamedAlias;

        [Browsable(false)]
        [NonPersistent]
        public bool IsDeletedOptimized
        {
            get
            {
                // The deleted state is read once from the owner's GCRecord member, where a
                // non-null value means deleted. Types without that member are never deleted.
                if (isDeletedOptimized == null)
                {
                    if (Owner.TypeInfo.GCRecordMember != null)
                        isDeletedOptimized = Owner.TypeInfo.GCRecordMember.GetValue(Owner) != null;
                    else isDeletedOptimized = false;
                }
                return isDeletedOptimized ?? false;
            }
        }

        public bool OnSavingWasCalled { get; internal set; } = false;

        private ElrivioBaseObject Owner { get; }

        public Guid SessionIdentificator { get; internal set; } = Guid.NewGuid();

        public ElrivioBaseObjectInfo(ElrivioBaseObject owner)
        {
            Owner = owner;

        }

        ~ElrivioBaseObjectInfo()
        {
            if (_customData == null)
                _customData = null;
        }

        /// <summary>
        /// The logger is created on first use for the owner's class type and reused afterwards.
        /// </summary>
        internal ILogger GetLogger()
        {
            if (_logger == null)
                _logger = ElrivioLogger.Get(Owner.ClassInfo.ClassType);
            return _logger;
        }

        internal void SetDeletedOptimizedInternal(bool? value)
        {
            isDeletedOptimized = value;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool IsStoredInSessionCache() => isStoredInSessionCache;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void MarkAsStoredInSessionCache(bool value = true) => isStoredInSessionCache = value;

        /// <summary>
        /// External requests only peek and may get null; any other request creates the metadata if
        /// it is missing, so later External calls see it.
        /// </summary>
        internal CustomMetadata GetCustomMetadata(CustomMetadataRequest request)
        {
            if (request == CustomMetadataRequest.External)
                return _customData;

            if (_customData == null)
                _customData = new CustomMetadata();

            return _customData;
        }

        /// <summary>
        /// Only the first non-null session is kept; later calls are ignored.
        /// </summary>
        internal void SetSession(Session session)
        {
            if (innerSession == null)
                innerSession = session;
        }

        internal Session GetSession()
        {
            return innerSession;
        }

        [Browsable(false)]
        public string UserFriendlyName => Owner.GetUserFriendlyName();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateStoredAuditableName(string storedAuditableName)
        {
            _storedAuditableName = storedAuditableName;
        }

        /// <summary>
        /// A stored name, when set, wins over the owner's calculated one. Passing null to
        /// UpdateStoredAuditableName restores calculation.
        /// </summary>
        public string GetAuditableName()
        {
            return _storedAuditableName ?? Owner.CalculateAuditableName();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetCachedNamedAlias()
        {
            return _cachedNamedAlias;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetCachedNamedAlias(string namedAlias)
        {
            _cachedNamedAlias = namedAlias;
        }

        /// <summary>
        /// The logger, session, custom metadata, alias and OnSavingWasCalled are left unchanged.
        /// </summary>
        public void MergeFrom(ElrivioBaseObjectInfo info)
        {
            SessionIdentificator = info.SessionIdentificator;
            _storedAuditableName = info._storedAuditableName;
            isDeletedOptimized = info.isDeletedOptimized;
        }
	}
}
