/*
 * Core contract of a persistent object, combining XPO session, class info and data layer access
 * with Elrivio unit of work, change tracking and metadata, and adding deletion, loading state,
 * change notification and criteria evaluation.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Utils.Metadata;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.Xpo
{
    public interface IXpoPersistentObject : IPersistentObjectBase, IElrivioUnitOfWorkProvider, IXPClassInfoProvider, IChangedProperties, ISessionProvider, IDataLayerProvider, IElrivioObject, ICustomMetadataProvider
    {
        Session GetSession();

        bool IsLoading { get; }

        void Delete();

        /// <summary>
        /// JSON overload of change notification, taking JsonNode old and new values.
        /// </summary>
        void TriggerJsonOnChangedEvent(string propertyName, JsonNode oldValue, JsonNode newValue);

        void TriggerOnChangedEvent(string propertyName, object oldValue, object newValue);

        bool Fit(CriteriaOperator criteria);

        object Evaluate(CriteriaOperator criteria);
    }
}
