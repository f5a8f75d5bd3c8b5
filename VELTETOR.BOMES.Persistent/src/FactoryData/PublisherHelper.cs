/*
 * Formats outgoing messages from templates that contain ${name} placeholders, and checks such
 * templates. GetMessageArguments builds the placeholder values from a node and a signal value, and
 * GetMessage substitutes them into a template. ValidateMessageTemplate runs the same pattern
 * against sample arguments and records a rule for a blank template or the first unknown name.
 * CanApply is a separate inclusive range test.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using VELTETOR.BOMES.Persistent.Localization;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    /// <summary>
    /// This class is for formating message by message template,
    /// </summary>
    public static class PublisherHelper
    {
        /// <summary>
        /// Group 1 captures the name between ${ and }: at least one letter, digit, underscore or
        /// dot. For example "${Node.Name}" yields "Node.Name", while "${Node-Name}" or "${}" do not
        /// match and stay in the text unchanged.
        /// </summary>
        const string REGEX = @"\$\{([a-zA-Z_0-9\.]+)\}";

        /// <summary>
        /// True if value is between (including) from and to.If from and/or to is null then condition is not taken into account.
        /// </summary>
        public static bool CanApply(double value, double? from, double? to)
        {
            // Example: value 5 with from 5 and to 10 gives true because both ends are inclusive.
            // From 10 and to 1 can never be true. With both bounds null every value passes.
            if (from.HasValue && to.HasValue)
                return from.Value <= value && to.Value >= value;
            else if (to.HasValue)
                return to.Value >= value;
            else if (from.HasValue)
                return from.Value <= value;

            return true;
        }

        /// <param name="throwExceptionIfNotFound">If true then InvalidOperationException is thrown when variable in syntax ${variable} is not found in arguments. If false then ${variable} is left in the message as it is</param>
        /// <exception cref="ElrivioArgumentException">When arguments are null</exception>
        /// <exception cref="InvalidOperationException">When message template contains ${variable} which is not present in arguments</exception>
        public static string GetMessage(string template, Dictionary<string, string> arguments, bool throwExceptionIfNotFound = true)
        {
            ElrivioArgumentException.ThrowIfNull(arguments, nameof(arguments));

            // The arguments null check comes first, so a null dictionary throws even for a blank
            // template. A blank or whitespace-only template returns an empty string.
            if (string.IsNullOrWhiteSpace(template))
                return string.Empty;

            // Each match is replaced by its stored value as it is. Replacement text is not
            // searched again, so a value that contains ${...} stays literal.
            return Regex.Replace(template, REGEX, m =>
            {
                string key = m.Groups[1].Value;
                string value;
                if (arguments.TryGetValue(key, out value))
                    return value;

                // The exception text lists up to 20 available keys in sorted order. On the 20th
                // key it appends " ..." and stops, so a dictionary with exactly 20 keys also ends
                // with that marker.
                if (throwExceptionIfNotFound)
                {
                    int count = 0;
                    var stringBuilder = new StringBuilder();

                    stringBuilder.AppendLine(string.Format(LocalizationResource.PublisherHelper_TemplateCannotUseVariable, key));
                    foreach (var k in arguments.Keys.OrderBy(x => x))
                    {
                        stringBuilder.AppendLine($" {k}");
                        count++;
                        if (count == 20)
                        {
                            stringBuilder.AppendLine(" ...");
                            break;
                        }
                    }

                    throw new InvalidOperationException(stringBuilder.ToString());
                }

                // An unknown placeholder is kept verbatim, for example "${Foo}" stays "${Foo}".
                return m.Value;
            });
        }

        /// <summary>
        /// Every value is JSON text, so placeholders expand to JSON literals. A node named Press 1
        /// gives "Press 1" with the quotes, and a null node gives null. The timestamp is a quoted
        /// UTC string in yyyy-MM-ddTHH:mm:ss.fffZ form. signalValue must not be null, because its
        /// members are read before any check.
        /// </summary>
        public static Dictionary<string, string> GetMessageArguments(ProcessingNode node, ISignalValue signalValue)
        {
            // The resource and board entries start as the JSON empty string, so all ten keys exist
            // even without a resource or board.
            var result = new Dictionary<string, string>(20)
            {
                ["Value"] = Newtonsoft.Json.JsonConvert.SerializeObject(signalValue.Value, Newtonsoft.Json.Formatting.Indented),
                ["Timestamp"] = Newtonsoft.Json.JsonConvert.SerializeObject(signalValue.Timestamp.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")),
                ["Node.Name"] = Newtonsoft.Json.JsonConvert.SerializeObject(node?.Name, Newtonsoft.Json.Formatting.Indented),
                ["Node.Code"] = Newtonsoft.Json.JsonConvert.SerializeObject(node?.Code, Newtonsoft.Json.Formatting.Indented),
                ["Node.Guid"] = Newtonsoft.Json.JsonConvert.SerializeObject(node?.Guid.ToString(), Newtonsoft.Json.Formatting.Indented),
                ["Resource.Name"] = Newtonsoft.Json.JsonConvert.SerializeObject(String.Empty),
                ["Resource.Code"] = Newtonsoft.Json.JsonConvert.SerializeObject(String.Empty),
                ["Resource.Guid"] = Newtonsoft.Json.JsonConvert.SerializeObject(String.Empty),
                ["Board.Name"] = Newtonsoft.Json.JsonConvert.SerializeObject(String.Empty),
                ["Board.Guid"] = Newtonsoft.Json.JsonConvert.SerializeObject(String.Empty),
            };

            if (node != null)
            {
                var resource = node.Resource;
                if (resource != null)
                {
                    result["Resource.Name"] = Newtonsoft.Json.JsonConvert.SerializeObject(resource.Name);
                    result["Resource.Code"] = Newtonsoft.Json.JsonConvert.SerializeObject(resource.Code);
                    result["Resource.Guid"] = Newtonsoft.Json.JsonConvert.SerializeObject(resource.Guid.ToString());
                }

                // Only a MonitoringBoardInstance or a MonitoringBoard supplies a board name and
                // guid. Any other object, or none, leaves the empty values.
                if (node.MonitoringBoard is MonitoringBoardInstance monitoringBoardInstance)
                {
                    result["Board.Name"] = Newtonsoft.Json.JsonConvert.SerializeObject(monitoringBoardInstance.Name);
                    result["Board.Guid"] = Newtonsoft.Json.JsonConvert.SerializeObject(monitoringBoardInstance.Guid.ToString());
                }
                else if (node.MonitoringBoard is MonitoringBoard monitoringBoard)
                {
                    result["Board.Name"] = Newtonsoft.Json.JsonConvert.SerializeObject(monitoringBoard.Name);
                    result["Board.Guid"] = Newtonsoft.Json.JsonConvert.SerializeObject(monitoringBoard.Guid.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Universal way how to check destination of message to be sent
        /// </summary>
        internal static void ValidateMessageTemplate(HashSet<BrokenBoardRule> rules, ProcessingNode node, string messageTemplate, string memberCaption)
        {
            // Adds at most one rule per call: a missing-member rule for a blank template, or
            // otherwise one naming the first unknown placeholder.
            if (string.IsNullOrWhiteSpace(messageTemplate))
            {
                rules.Add(new BrokenBoardRule(node, string.Format(LocalizationResource.Common_MemberIsMissing, memberCaption)));
                return;
            }

            // Builds sample arguments from a signal value made with the current UTC time and true.
            // This gives the same ten keys that GetMessageArguments produces for real messages.
            var arguments = PublisherHelper.GetMessageArguments(node, new SignalValue(DateTimeProvider.UtcNow, true));

            string invalidValue = null;
            // Regex.Replace only serves to visit each match, and its result is discarded. Only the
            // first unknown name is kept: for "${Value} ${Foo} ${Bar}" the rule names Foo.
            Regex.Replace(messageTemplate, REGEX, m =>
            {
                string key = m.Groups[1].Value;
                if (arguments.TryGetValue(key, out string value))
                    return value;

                if (invalidValue == null)
                    invalidValue = key;

                return m.Value;
            });

            // The pattern requires at least one character per name, so a recorded name is never
            // empty and this acts as a null check.
            if (!string.IsNullOrWhiteSpace(invalidValue))
            {
                string errorText = string.Format(LocalizationResource.PublisherHelper_InvalidMessageTemplateVariable, invalidValue);
                rules.Add(new BrokenBoardRule(node, errorText));
            }
        }
    }
}
