/*
 * Collects the subscribers offered for one notification template, keyed by a string identifier, so
 * that handlers can add, replace or remove entries before the list is read with GetSubscribers.
 * Each entry is a CheckObjectModificator built against the template's own session and labelled
 * "Subscribers".
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement;

public class CustomizeNotificationSubscribersArgs : EventArgs
{
    /// <summary>
    /// The template is cast to PersistentBase to reach its session, so a template of any other type
    /// throws InvalidCastException here.
    /// </summary>
    public Session Session => ((PersistentBase)NotificationTemplate).Session;

    public NotificationTemplate NotificationTemplate { get; }
    /// <summary>
    /// This is null when the template has no notification object type.
    /// </summary>
    public Type TargetType => NotificationTemplate.NotificationObjectType?.SystemTypeInfo.Type;
    private Dictionary<string, CheckObjectModificator> Subscribers { get; }

    public CustomizeNotificationSubscribersArgs(NotificationTemplate template)
    {
        NotificationTemplate = template;
        Subscribers = new Dictionary<string, CheckObjectModificator>();
    }

    /// <summary>
    /// Adding calls the update path, so adding an identifier that already exists replaces the
    /// earlier entry instead of throwing.
    /// </summary>
    public void AddSubscriber(string identifier, string caption, string? description = null)
    {
        UpdateSubscriber(identifier, caption, description);
    }

    public void RemoveSubscriber(string identifier)
    {
        // Removing an identifier that is not present does nothing.
        Subscribers.Remove(identifier);
    }

    public void UpdateSubscriber(string identifier, string caption, string description)
    {
        // Each call builds a new object, so an update replaces the caption and the description
        // together.
        var co = new CheckObjectModificator(Session, identifier, caption, "Subscribers", NotificationTemplate)
        {
            Description = description
        };

        Subscribers[identifier] = co;
    }

    public IEnumerable<CheckObjectModificator> GetSubscribers()
    {
        // This is the dictionary's live value collection, so later changes to the subscribers show
        // through it.
        return Subscribers.Values;
    }
}
