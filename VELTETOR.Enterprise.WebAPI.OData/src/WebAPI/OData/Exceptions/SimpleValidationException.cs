/*
 * An exception that carries a rule-set validation result and renders it as text. Its message is
 * either an explicit message given at construction, or a header line followed by the result's
 * formatted errors. Through IValidationException it exposes only the invalid result items. Unless
 * the caller supplies a header, the header is looked up as localized text, with an English
 * fallback.
 */
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Validation;
using VELTETOR.Utils.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.WebAPI.OData.Exceptions
{
    public class SimpleValidationException : Exception, IValidationException, DevExpress.ExpressApp.IUserFriendlyException
    {
        private const string defaultMessageHeader = "Data Validation Error: Please review and correct the data validation error(s) listed below to proceed.";
        
        private const string defaultObjectHeaderFormat = "";

        string IValidationException.Message
        {
            get
            {
                // Returns only the header when one is set, and falls back to the full Message only
                // when MessageHeader is null.
                return MessageHeader ?? Message;
            }
        }

        string IValidationException.UserFriendlyMessage => this.Message;

        /// <summary>
        /// Only items in the Invalid state are exposed; items in any other state are filtered out.
        /// </summary>
        IEnumerable<IValidationResultItem> IValidationException.ValidationResultItems =>
            this.Result.Results.Where(i => i.State == ValidationState.Invalid)
                .Select(i => new ValidationResultItem(i));

        /// <summary>
        /// Set only by the constructor that takes a message; when it stays null or empty, Message
        /// is built from the header and Result instead.
        /// </summary>
        private string ExceptionMessage { get; init; }

        public RuleSetValidationResult Result { get; init; }

        public string MessageHeader { get; init; }

        public string ObjectHeaderFormat { get; init; }

        public SimpleValidationException(RuleSetValidationResult rulesetValidationResult)
        {
            Result = rulesetValidationResult;
            // Localized header lookup, with defaultMessageHeader passed as the fallback text.
            MessageHeader = CaptionHelper.GetLocalizedText(@"Exceptions\UserVisibleExceptions\Validation", "AllContextsErrorMessageHeader", defaultMessageHeader);
            ObjectHeaderFormat = defaultObjectHeaderFormat;
        }

        /// <summary>
        /// Uses the header and object format exactly as given, with no localization.
        /// ExceptionMessage stays unset, so Message is always composed from these values.
        /// </summary>
        public SimpleValidationException(RuleSetValidationResult result, string messageHeader, string objectHeaderFormat)
        {
            this.Result = result;
            this.MessageHeader = messageHeader;
            this.ObjectHeaderFormat = objectHeaderFormat;
        }

        public SimpleValidationException(string message, RuleSetValidationResult result) : base(message)
        {
            Result = result;
            ExceptionMessage = message;
            MessageHeader = CaptionHelper.GetLocalizedText(@"Exceptions\UserVisibleExceptions\Validation", "AllContextsErrorMessageHeader", defaultMessageHeader);
            ObjectHeaderFormat = defaultObjectHeaderFormat;
        }

        /// <summary>
        /// Formats only the result items of the requested type, using the same object header format
        /// as Message.
        /// </summary>
        public string GetMessages(ValidationResultType resultType)
        {
            return this.Result.GetFormattedErrorMessage(ObjectHeaderFormat, resultType);
        }

        public override string Message
        {
            get
            {
                if (!string.IsNullOrEmpty(ExceptionMessage))
                {
                    return ExceptionMessage;
                }

                // Passes null instead of a result type, unlike GetMessages; the header and the
                // formatted errors are separated by a CRLF line break.
                return MessageHeader + "\r\n" + Result.GetFormattedErrorMessage(ObjectHeaderFormat, null);
            }
        }
    }
}
