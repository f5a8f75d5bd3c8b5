/*
 * Carries a free-form validation message with an optional exception and renders them as text,
 * choosing the layout by which of the two is present.
 */
using System;
namespace VELTETOR.Enterprise.Validation.Errors
{
    /// <summary>
    /// ValidationError for custom messages.
    /// </summary>
    public class CustomMessageError : ApplicationValidationError
    {
        /// <summary>
        /// Message.
        /// </summary>
        /// <value>string</value>
        public string Message { get; }
        internal CustomMessageError(string message, Exception? exception = null)
        {
            Message = message;
            Exception = exception;
        }
        /// <summary>
        /// Returns message.
        /// </summary>
        /// <returns>Message.</returns>
        public override string ToPlainText()
        {
            if (Exception != null)
            {
                if (string.IsNullOrWhiteSpace(Message))
                {
                    return Exception.ToString();
                }
                // With message "x", the text is "Message:", "x", "Exception:" and the exception's
                // ToString, each on its own line.
                return string.Format("Message:{0}{1}{0}Exception:{0}{2}", Environment.NewLine, Message, Exception);
            }
            return Message;
        }
    }
}
