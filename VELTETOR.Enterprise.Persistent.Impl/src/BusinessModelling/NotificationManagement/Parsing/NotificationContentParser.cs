/*
 * Finds NotificationLink tags in notification text and turns each into an application link or a
 * set of errors. ParseNotificationAttributes walks the text and calls FindNextAttribute for each
 * match. FindNextAttribute finds the start tag, the closing tag and the '>' that ends the opening
 * tag, using IndexOfTagEnd, which skips '>' inside double quotes. It then reads the four
 * attributes through GetAttributeValue. Each NotificationLink records its position and inner text,
 * and BuildTag checks its attributes to fill a NotificationTag with either an anchor in Value or
 * error entries. ValidateDotLiquidTemplate separately reports whether text parses as a Liquid
 * template.
 */
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;

using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Xpo;

using DotLiquid;
#nullable disable

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Parsing
{
    internal static class NotificationContentParser
    {
        /// <summary>
        /// Returns the Liquid parse error message, or null when the text parses.
        /// </summary>
        public static string ValidateDotLiquidTemplate(string text)
        {
            string errorMessage = null;

            try
            {
                // The parsed template is discarded; only whether parsing throws matters.
                Template.Parse(text);
            }
            catch (Exception ex)
            {
                // Any exception type is caught here, not only Liquid syntax errors, and its
                // message becomes the result.
                errorMessage = ex.Message;
            }

            return errorMessage;
        }

        /// <summary>
        /// Scans left to right; each search starts at the previous match's end, so matches never
        /// overlap. Empty or whitespace text gives an empty list.
        /// </summary>
        public static IReadOnlyCollection<NotificationLink> ParseNotificationAttributes(string text)
        {
            var matches = new List<NotificationLink>();

            if (!string.IsNullOrWhiteSpace(text))
            {
                var startIndex = 0;
                NotificationLink notificationLink = null;

                do
                {
                    notificationLink = FindNextAttribute(text, startIndex);

                    if (notificationLink != null)
                    {
                        matches.Add(notificationLink);
                        // EndIndex always lies past the start tag, which is at or after
                        // startIndex, so each pass moves forward and the loop ends once
                        // FindNextAttribute returns null.
                        startIndex = notificationLink.EndIndex;
                    }
                }
                while (notificationLink != null);
            }

            return matches;
        }

        private static NotificationLink FindNextAttribute(string originalText, int startIndex)
        {
            NotificationLink match = null;

            // The tag name is matched case-sensitively, so a lower-case "notificationlink" tag is
            // not found.
            var tagName = "NotificationLink";
            // The start tag has no '>' so that attributes may follow the name.
            var startTag = $"<{tagName}";
            var startTagIndex = originalText.IndexOf(startTag, startIndex);

            // A start tag without a later closing tag, or without a '>' before that closing tag,
            // ends the scan.
            if (startTagIndex >= startIndex)
            {
                var endTag = $"</{tagName}>";
                // The first closing tag after the start tag is paired with it.
                var endTagIndex = originalText.IndexOf(endTag, startTagIndex);
                if (endTagIndex > startTagIndex)
                {
                    // Despite its name, this holds the index of the '>' that closes the opening
                    // tag, or -1.
                    var exceptInnerText = IndexOfTagEnd(originalText, startTagIndex);
                    // If that '>' lies after the closing tag, for example because a quote in the
                    // opening tag is never closed, no match is made and the scan stops.
                    if (exceptInnerText >= 0 && exceptInnerText < endTagIndex)
                    {
                        // Inner text lies between the first '>' outside quotes after the start tag and the
                        // closing tag; for "<NotificationLink Action=\"x\">Go</NotificationLink>"
                        // it is "Go".
                        var innerTextLength = endTagIndex - exceptInnerText - 1;
                        // Worked example for "<NotificationLink
                        // Action=\"x\">Go</NotificationLink>" at index 0: the '>' is at 28 and the
                        // closing tag at 31, so innerTextLength is 2, StartIndex is 0 and EndIndex
                        // is 31 + 19 = 50. An empty tag body gives length 0 and an empty
                        // DisplayText.
                        match = new NotificationLink
                        {
                            DisplayText = innerTextLength > 0 ? originalText.Substring(exceptInnerText + 1, innerTextLength) : string.Empty,
                            EndIndex = endTagIndex + endTag.Length,
                            StartIndex = startTagIndex
                        };

                        // Missing attributes are stored as null, which later code reports as not
                        // found.
                        match.AddAttribute(NotificationLinkAttribute.Action, GetAttributeValue(originalText, NotificationLinkAttribute.Action, startTagIndex, exceptInnerText));
                        match.AddAttribute(NotificationLinkAttribute.Id, GetAttributeValue(originalText, NotificationLinkAttribute.Id, startTagIndex, exceptInnerText));
                        match.AddAttribute(NotificationLinkAttribute.ViewId, GetAttributeValue(originalText, NotificationLinkAttribute.ViewId, startTagIndex, exceptInnerText));
                        // The value ends at the next double quote, so a Filter cannot contain one;
                        // the value is stored as written, without unescaping.
                        match.AddAttribute(NotificationLinkAttribute.Filter, GetAttributeValue(originalText, NotificationLinkAttribute.Filter, startTagIndex, exceptInnerText));
                    }
                }
            }

            // A null result means no complete tag exists from startIndex onward.
            return match;
        }

        /// <summary>
        /// Returns the index of the first '&gt;' not inside double quotes, or -1. For example, in
        /// "&lt;NotificationLink Filter=\"[A] &gt; 1\"&gt;" the inner '&gt;' is skipped.
        /// </summary>
        private static int IndexOfTagEnd(string text, int startIndex)
        {
            var inQuotes = false;
            for (var i = startIndex; i < text.Length; i++)
            {
                if (text[i] == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (text[i] == '>' && !inQuotes)
                {
                    return i;
                }
            }
            return -1;
        }

        private static string GetAttributeValue(string node, NotificationLinkAttribute attribute, int tagStartIndex, int textStartIndex)
        {
            // The leading space and '=\"' make "Id" not match inside "ViewId"; only double-quoted
            // values are read.
            var attributeValue = $" {attribute.ToString()}=\"";
            // The search runs over the whole text, so a match in a later tag is possible; the
            // range check below rejects it.
            var startAttributeIndex = node.IndexOf(attributeValue, tagStartIndex);
            var endAttributeIndex = startAttributeIndex >= 0 ? node.IndexOf('"', startAttributeIndex + attributeValue.Length) : -1;
            // This shift is also applied when nothing was found; the check below then fails
            // because endAttributeIndex is -1. For Action in the worked example the pattern is
            // found at 17, so this gives 25, the opening quote, and the closing quote is at 27.
            startAttributeIndex += attributeValue.Length - 1;
            // An attribute counts only if it starts inside the opening tag, before the '>' that
            // ends it.
            if (endAttributeIndex > 0 && endAttributeIndex > startAttributeIndex && startAttributeIndex < textStartIndex)
            {
                // This steps past the opening quote; in the example it gives 26, so the value is
                // "x".
                startAttributeIndex++;
                if (startAttributeIndex == endAttributeIndex)
                {
                    // An empty value such as Id="" returns an empty string, not null, so BuildTag
                    // treats it as present: for Id it then fails to parse as a Guid and becomes a
                    // value error.
                    return string.Empty;
                }
                return node.Substring(startAttributeIndex, endAttributeIndex - startAttributeIndex);
            }
            return null;
        }
    }
    /// <summary>
    /// Holds one match; its indexes refer to the string it was parsed from.
    /// </summary>
    internal sealed class NotificationLink
    {
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
        public string DisplayText { get; set; }

        /// <summary>
        /// FindNextAttribute always adds all four keys, possibly with null values.
        /// </summary>
        Dictionary<NotificationLinkAttribute, string> Attributes { get; set; }

        public NotificationLink()
        {
            this.Attributes = new Dictionary<NotificationLinkAttribute, string>();
        }

        public void AddAttribute(NotificationLinkAttribute attribute, string value)
        {
            // The indexer overwrites, so a repeated add keeps the last value.
            this.Attributes[attribute] = value;
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value.
        /// </summary>
        public string GetAttributeValue(NotificationLinkAttribute attribute)
        {
            if (this.Attributes.TryGetValue(attribute, out var value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Errors are collected in the tag instead of thrown; Value stays null whenever a link
        /// cannot be built.
        /// </summary>
        public NotificationTag BuildTag(IElrivioSession session)
        {
            NotificationTag notificationTag = new NotificationTag();

            string actionValue = GetAttributeValue(NotificationLinkAttribute.Action)?.ToLowerInvariant();

            // An action that stays NotSupported skips all further checks, so only the Action error
            // is reported.
            NotificationLinkAction action = NotificationLinkAction.NotSupported;

            // Action matching ignores case, so "opendetail" and "OpenDetail" are the same.
            if (string.Equals(actionValue, NotificationLinkAction.OpenDetail.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                action = NotificationLinkAction.OpenDetail;
            }
            else if (string.Equals(actionValue, NotificationLinkAction.OpenList.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                action = NotificationLinkAction.OpenList;
            }
            else if (string.IsNullOrWhiteSpace(actionValue))
            {
                notificationTag.TemplateErrors[NotificationLinkAttribute.Action] = "Attribute 'Action' was not found in Notification Link";
            }
            else
            {
                notificationTag.TemplateErrors[NotificationLinkAttribute.Action] = $"Action '{actionValue}' is not supported in Notification Link. Supported types are '{NotificationLinkAction.OpenDetail}' and '{NotificationLinkAction.OpenList}'";
            }

            if (action != NotificationLinkAction.NotSupported)
            {
                var viewId = GetAttributeValue(NotificationLinkAttribute.ViewId);

                // A missing ViewId is recorded, but an OpenDetail link is still built with an
                // empty viewid if the Id is valid.
                if (string.IsNullOrWhiteSpace(viewId))
                {
                    notificationTag.TemplateErrors[NotificationLinkAttribute.ViewId] =
                        LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_Parsing_NotificationLink_BuildTag_ViewIdNotFound;
                }

                if (action == NotificationLinkAction.OpenDetail)
                {
                    var id = GetAttributeValue(NotificationLinkAttribute.Id);
                    Guid objectId;
                    // An unparseable Id is a value error, while a missing Id is a template error.
                    if (Guid.TryParse(id, out objectId))
                    {
                        // The object id fills both the query and the title; DisplayText is
                        // inserted without HTML encoding.
                        string template = "<a href=\"{0}://openobjectdetail/?viewid={1}&objectid={2}\" title=\"{2}\">{3}</a>";
                        notificationTag.Value = string.Format(template, ApplicationUri.GetRegisteredUrlProtocol(), viewId, objectId, DisplayText);
                    }
                    else if (id == null)
                    {
                        notificationTag.TemplateErrors[NotificationLinkAttribute.Id] = LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_Parsing_NotificationLink_BuildTag_IdNotFound;
                    }
                    else
                    {
                        notificationTag.ValueErrors[NotificationLinkAttribute.Id] = string.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_Parsing_NotificationLink_BuildTag_NotGuid, id);
                    }
                }
                else if (action == NotificationLinkAction.OpenList)
                {
                    var filter = GetAttributeValue(NotificationLinkAttribute.Filter);

                    // With no ViewId an OpenList link gets no value; a filter must parse as
                    // criteria before it is put in the link.
                    if (!string.IsNullOrWhiteSpace(viewId))
                    {
                        // A null result from ParseCriteriaSafely counts as an invalid filter; an
                        // empty filter skips the check and yields a link with empty
                        // filtercriteria.
                        if (!string.IsNullOrWhiteSpace(filter) && session.ParseCriteriaSafely(filter, true) == null)
                        {
                            notificationTag.ValueErrors[NotificationLinkAttribute.Filter] = string.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_Parsing_NotificationLink_BuildTag_InvalidFilter, filter);
                        }
                        else
                        {
                            // Here the title repeats the display text, and the filter goes into
                            // the URL without encoding.
                            string template = "<a href=\"{0}://openobjectlist/?viewid={1}&filtercriteria={2}\" title=\"{3}\">{3}</a>";
                            notificationTag.Value = string.Format(template, ApplicationUri.GetRegisteredUrlProtocol(), viewId, filter, DisplayText);
                        }
                    }
                }
            }

            return notificationTag;
        }
    }

    /// <summary>
    /// TemplateErrors hold problems in the tag's structure; ValueErrors hold attribute values that
    /// could not be used.
    /// </summary>
    public class NotificationTag
    {
        /// <summary>
        /// Stays null when no link could be built; callers then fall back to the display text.
        /// </summary>
        public string Value { get; set; }
        public Dictionary<NotificationLinkAttribute, string> TemplateErrors { get; }
        public Dictionary<NotificationLinkAttribute, string> ValueErrors { get; }

        public NotificationTag()
        {
            this.TemplateErrors = new Dictionary<NotificationLinkAttribute, string>();
            this.ValueErrors = new Dictionary<NotificationLinkAttribute, string>();
        }
    }
}
