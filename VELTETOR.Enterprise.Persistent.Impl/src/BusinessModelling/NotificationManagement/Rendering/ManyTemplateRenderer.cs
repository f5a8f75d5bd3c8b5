/*
 * Renders a single notification for a whole collection of objects and gathers its recipients from
 * those objects. Templates see the list as targetObjects, alongside the triggering user's id and
 * name. Recipients come from two sources: AddExtraSubscribers asks each IExtraSubscribers target
 * to add Guids for the named subscriber kinds, and AddWatchers adds watchers from each
 * IWatchersSupported target. SetTargetObjects must run before either method, because TargetObjects
 * stays null until then.
 */
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Caching;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using DotLiquid;
using System.Collections.Generic;
using System.Linq;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering
{
    public class ManyTemplateRenderer : TemplateRenderer
    {
        public List<object> TargetObjects { get; private set; }

        public ManyTemplateRenderer(IElrivioSession session)
           : base(session, false)
        {
        }

        /// <summary>
        /// Reuses one list and replaces its contents with the new elements. Passing null after [a,
        /// b] leaves an empty list instead of keeping the old targets.
        /// </summary>
        public void SetTargetObjects(IEnumerable<object> targetObjects)
        {
            if (TargetObjects == null)
            {
                TargetObjects = new List<object>();
            }
            TargetObjects.Clear();
            if (targetObjects != null)
            {
                TargetObjects.AddRange(targetObjects);
            }
        }

        protected override string RenderEmailBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate)
        {
            return RenderByDotLiquidTemplate(dotLiquidTemplate);
        }

        protected override string RenderNotificationBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate)
        {
            return RenderByDotLiquidTemplate(dotLiquidTemplate);
        }

        protected override string RenderNotificationSubjectInternal(Template dotLiquidTemplate)
        {
            return RenderByDotLiquidTemplate(dotLiquidTemplate);
        }

        protected override string RenderEmailSubjectInternal(Template dotLiquidTemplate)
        {
            return RenderByDotLiquidTemplate(dotLiquidTemplate);
        }

        protected override string RenderNotificationAlertBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate)
        {
            return RenderByDotLiquidTemplate(dotLiquidTemplate);
        }

        private string RenderByDotLiquidTemplate(Template dotLiquidTemplate)
        {
            // Every body and subject goes through this method. TriggeredBy may be absent, in which
            // case both triggeredBy variables are null.
            return dotLiquidTemplate.Render(Hash.FromAnonymousObject(new
            {
                targetObjects = TargetObjects,
                triggeredById = TriggeredBy?.Guid,
                triggeredByUserName = TriggeredBy?.UserName
            }));
        }

        /// <summary>
        /// The "Watchers" key is never passed to FillExtraSubscribers; it only reports through
        /// containsWatchers that AddWatchers should also run.
        /// </summary>
        protected override void AddExtraSubscribers(HashSet<Guid> collection, IReadOnlyList<string> extraSubscribers, out bool containsWatchers)
        {
            containsWatchers = false;
            // The flag is set inside the target loop, so "Watchers" yields true only when at least
            // one target implements IExtraSubscribers. Example: targets A (implements it) and B
            // (does not) with keys ["Owner", "Watchers"] call A.FillExtraSubscribers(collection,
            // "Owner") once and set containsWatchers to true.
            if (TargetObjects.Count > 0)
            {
                foreach (var targetObject in TargetObjects.OfType<IExtraSubscribers>()) 
                {
                    foreach (string extraSubscriber in extraSubscribers)
                    {
                        if (extraSubscriber != "Watchers")
                        {
                            targetObject.FillExtraSubscribers(collection, extraSubscriber);
                        }
                        else
                        {
                            containsWatchers = true;
                        }                    
                    }
                }
            }
        }

        protected override void AddWatchers(HashSet<Guid> recipients)
        {
            if(TargetObjects.Count > 0)
            {
                foreach (var targetObject in TargetObjects.OfType<IWatchersSupported>())
                {
                    var watchers = targetObject.GetWatchers();
                    // A null watcher collection makes the comparison false, so that target is
                    // skipped.
                    if (watchers?.Count > 0)
                    {
                        recipients.AddRange(watchers);
                    }
                }
            }    
        }
    }
}
