/*
 * Keeps a notification template's settings as plain properties and derives values from them on
 * demand: event flags from EventCodes, a filter CriteriaOperator from Criteria, a per-extender map
 * of notified properties, parsed DotLiquid templates for subjects and bodies, and a list of extra
 * subscribers. Each derived value is computed on first access and stored in a private field. Later
 * reads return that stored value, so changing a source property after its first use has no effect
 * on what these members return.
 */
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

using DevExpress.Data.Filtering;
using DevExpress.Xpo;

using DotLiquid;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Caching;

public class CachedNotificationTemplate
{
    /// <summary>
    /// Shared sentinel stored by FindTemplate when the source text is blank. The field then becomes
    /// non-null, so blank text is not parsed again.
    /// </summary>
    private static readonly Template Empty = Template.Parse(string.Empty);
    /// <summary>
    /// Single ';' delimiter used to split both Properties and Subscribers.
    /// </summary>
    private static readonly string[] separator = [";"];

    public int Id { get; set; }
    public string EventCodes { get; set; }
    public BusinessModelType ObjectType { get; set; }
    public bool AllPropertiesNotified { get; set; }
    public string Properties { get; set; }
    public string Criteria { get; set; }
    public string Name { get; set; }
    public string Subscribers { get; set; }
    public string Recipients { get; set; }
    public bool IsEmailNotification { get; set; }
    public bool IsEmailGenerated { get; set; }
    public bool IsNotificationGenerated { get; set; }
    public bool IsApplicationNotification { get; set; }
    public string Footer { get; set; }
    public string Header { get; set; }
    public bool IsEmailInHtml { get; set; }
    public bool IsNotificationInHtml { get; set; }
    public string EmailSubject { get; set; }
    public string EmailBody { get; set; }
    public string NotificationSubject { get; set; }
    public string NotificationBody { get; set; }
    public string NotificationAlertBody { get; set; }

    /// <summary>
    /// Each nullable backing field stays null until its first read. The ??= then stores the
    /// IsNotificationEvent result, so EventCodes is checked once per flag.
    /// </summary>
    private bool? isDeleteEvent;
    public bool IsDeleteEvent => isDeleteEvent ??= TriggeredNotificationTemplate.IsNotificationEvent(EventCodes, "DELETE"); // e.g. "CODE1;CODE2;CODE3" => does "EventCodes" has "DELETE" 

    private bool? isCreateEvent;
    public bool IsCreateEvent => isCreateEvent ??= TriggeredNotificationTemplate.IsNotificationEvent(EventCodes, "CREATE");

    private bool? isChangeEvent;
    public bool IsChangeEvent => isChangeEvent ??= TriggeredNotificationTemplate.IsNotificationEvent(EventCodes, "CHANGE");

    private bool? isRemoveDocumentEvent;
    public bool IsRemoveDocumentEvent => isRemoveDocumentEvent ??= TriggeredNotificationTemplate.IsNotificationEvent(EventCodes, "REMOVE_DOCUMENT");

    private bool? isAddDocumentEvent;
    public bool IsAddDocumentEvent => isAddDocumentEvent ??= TriggeredNotificationTemplate.IsNotificationEvent(EventCodes, "ADD_DOCUMENT");

    private bool? isRemoveCommentEvent;
    public bool IsRemoveCommentEvent => isRemoveCommentEvent ??= TriggeredNotificationTemplate.IsNotificationEvent(EventCodes, "REMOVE_COMMENT");

    private bool? isChangeCommentEvent;
    public bool IsChangeCommentEvent => isChangeCommentEvent ??= TriggeredNotificationTemplate.IsNotificationEvent(EventCodes, "CHANGE_COMMENT");

    private bool? isAddCommentEvent;
    public bool IsAddCommentEvent => isAddCommentEvent ??= TriggeredNotificationTemplate.IsNotificationEvent(EventCodes, "ADD_COMMENT");

#region CriteriaOperator related

    /// <summary>
    /// A separate flag is needed because a blank Criteria leaves CriteriaOperator null. Without it,
    /// a null result could not be told apart from "not yet parsed".
    /// </summary>
    private bool CriteriaOperatorFindOccured { get; set; }
    private CriteriaOperator CriteriaOperator;
    /// <summary>
    /// CriteriaOperator converted from Criteria property for object filtering.
    /// </summary>
    /// <param name="session"></param>
    /// <returns></returns>
    public CriteriaOperator FindCriteriaOperator(Session session)
    {
        if (!CriteriaOperatorFindOccured)
        {
            if (!string.IsNullOrWhiteSpace(Criteria))
            {
                // The session is used only on the first call. Later calls return the cached
                // operator whatever session they pass.
                CriteriaOperator = session.ParseCriteriaSafely(Criteria, true);
            }

            // Set even when Criteria is blank, so a null result is cached as well.
            CriteriaOperatorFindOccured = true;
        }

        return CriteriaOperator;
    }
#endregion

#region NotificationProperty Hierarchy

    private Dictionary<string, List<string>> notificationProperties;

    /// <summary>
    /// Key: Extender Name
    /// Value: Notification Properties
    /// </summary>
    private Dictionary<string, List<string>> NotificationProperties => notificationProperties ??= ComputeNotificationProperties();

    /// <summary>
    /// computes the notification properties after splitting Properties using  ';' and '.' characters and  the extender names
    /// </summary>
    /// <returns></returns>
    private Dictionary<string, List<string>> ComputeNotificationProperties()
    {
        // Stays empty when Properties is blank or AllPropertiesNotified is true, so every lookup
        // by extender misses.
        Dictionary<string, List<string>> result = new();

        if (!string.IsNullOrWhiteSpace(Properties) && !AllPropertiesNotified)
        {
            // Basically splits all by ';'.
            foreach (string property in Properties.Split(separator, StringSplitOptions.RemoveEmptyEntries))
            {
                // Only the first dot splits. "Ext.A.B" gives key "Ext" and value "A.B". ".Name"
                // (dot at 0) and "Name." (trailing dot) go unsplit under the empty key. Entries
                // are not trimmed, so "A; B" stores " B".
                int x = property.IndexOf('.');
                // Has Extender Property.
                if (x > 0 && x != property.Length - 1)
                {
                    string extenderName = property.Substring(0, x);
                    string propertyName = property.Substring(x + 1);

                    // Repeated entries are appended again, so a list can hold duplicates. Lookups
                    // only use Contains, so this does not change results.
                    if (!result.TryGetValue(extenderName, out List<string> properties))
                    {
                        properties = new List<string>();
                        result[extenderName] = properties;
                    }

                    properties.Add(propertyName);
                }
                // No Extender but could be '.Property'
                // Property can be '*' wildcard for all properties only when "Extender" is missing.
                else
                {
                    // The string.Empty key collects every entry without a usable extender prefix,
                    // including the "*" wildcard.
                    if (!result.TryGetValue(string.Empty, out List<string> properties))
                    {
                        properties = new List<string>();
                        result[string.Empty] = properties;
                    }

                    properties.Add(property);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Checks if the given property is notified.
    /// If the extenderName is not given or null, checks the wildcard '*'.
    /// </summary>
    /// <param name="propertyName"></param>
    /// <param name="extenderName"></param>
    /// <returns></returns>
    public bool IsNotificationProperty(string propertyName, string extenderName = null)
    {
        bool result = false;

        // Returns true here even when propertyName is null.
        if (AllPropertiesNotified)
        {
            result = true;
        }
        else if (propertyName != null)
        {
            // Only checking Properties that are not Extender specific
            // '*' wildcard when Extender is null
            if (extenderName == null)
            {
                // With Properties "*;Ext.Name", IsNotificationProperty("Foo") is true through the
                // wildcard. IsNotificationProperty("Foo", "Ext") is false and ("Name", "Ext") is
                // true.
                if (NotificationProperties.TryGetValue(string.Empty, out List<string> properties))
                    result = properties.Contains(propertyName) || properties.Contains("*");
            }
            // Checking properties only for the specific Extender.
            // Except of the '*' wildcard that is valid only for missing/null extenderName variable.
            else
            {
                // Passing "" as extenderName reads the non-extender group, but without the "*"
                // check that the null branch applies.
                if (NotificationProperties.TryGetValue(extenderName, out List<string> properties))
                    result = properties.Contains(propertyName);
            }
        }

        return result;
    }

#endregion

#region Template parsing

    /// <summary>
    /// parses the given string as <see cref="Template"/>.
    /// If the given value is empty or whitespace, returns a empty <see cref="Template"/>
    /// </summary>
    /// <param name="template"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    private Template FindTemplate(ref Template template, string value)
    {
        // A field that already holds a template, including the Empty sentinel, is returned without
        // reparsing.
        if (template == Empty)
            return template;
        if (template is not null)
            return template;

        if (!string.IsNullOrWhiteSpace(value))
        {
            // If Template.Parse throws, the field stays null and the next call tries to parse
            // again.
            template = Template.Parse(value);
        }
        else
        {
            // Storing the shared Empty makes later calls return early instead of rechecking the
            // blank value.
            template = Empty;
        }

        return template;
    }

    /// <summary>
    /// Each Find method passes its cache field by ref, so FindTemplate writes the parsed result
    /// back into that field. The Notification methods use the Application-named fields.
    /// </summary>
    internal Template FindEmailSubjectTemplate()
    {
        return FindTemplate(ref EmailSubjectTemplate, EmailSubject);
    }

    internal Template FindEmailBodyTemplate()
    {
        return FindTemplate(ref EmailBodyTemplate, EmailBody);
    }

    internal Template FindNotificationSubjectTemplate()
    {
        return FindTemplate(ref ApplicationSubjectTemplate, NotificationSubject);
    }

    internal Template FindNotificationBodyTemplate()
    {
        return FindTemplate(ref ApplicationBodyTemplate, NotificationBody);
    }

    internal Template FindNotificationAlertBodyTemplate()
    {
        return FindTemplate(ref ApplicationAlertBodyTemplate, NotificationAlertBody);
    }

#endregion

#region Subscribers

    /// <summary>
    /// Null until GetExtraSubscribers first runs. After that the same list instance is returned on
    /// every call.
    /// </summary>
    private List<string> SubscribersInList { get; set; }

    public IReadOnlyList<string> GetExtraSubscribers()
    {
        if (SubscribersInList != null)
        {
            return SubscribersInList;
        }

        // Assigned before filling, so a blank Subscribers value still caches an empty list and the
        // parsing is not repeated.
        SubscribersInList = new List<string>();

        if (!string.IsNullOrWhiteSpace(Subscribers))
        {
            foreach (string s in Subscribers.Split(separator, StringSplitOptions.RemoveEmptyEntries))
            {
                // A piece is kept only when StringUtils.TrimToNull returns non-null. Kept pieces
                // are stored as that returned value.
                var trimmed = StringUtils.TrimToNull(s);

                if (trimmed != null)
                {
                    SubscribersInList.Add(trimmed);
                }
            }
        }

        return SubscribersInList;
    }

    /// <summary>
    /// For each field, null means not yet computed and Empty means the source text was blank.
    /// </summary>
    private Template EmailSubjectTemplate;
    private Template EmailBodyTemplate;
    private Template ApplicationSubjectTemplate;
    private Template ApplicationBodyTemplate;
    private Template ApplicationAlertBodyTemplate;

#endregion
}
