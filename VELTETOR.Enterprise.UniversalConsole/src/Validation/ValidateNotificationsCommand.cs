/*
 * Command that validates every notification template in the database without logging in the system
 * user. It opens one unit of work, has ApplicationValidator check all templates, and turns the
 * result into error text. Empty or whitespace-only text prints VALID; anything else prints INVALID
 * followed by the text. Both outcomes are written through WriteInfoLine.
 */
using VELTETOR.Enterprise.Validation;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Validation;

public class ValidateNotificationsCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Validate all notification templates in the database";

    #endregion Public Properties

    #region Public Constructors

    public ValidateNotificationsCommand()
    {
        LoginSystemUserBeforeExecution = false;
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        ApplicationValidator validator = ApplicationValidator.CreateValidator();

        // The unit of work is disposed only after the output is written, because the using block
        // also wraps the printing.
        using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork())
        {
            string notificationsAsText = validator.ValidateAllNotificationTemplates(uow).PrintErrorText();

            // Whitespace-only error text counts as valid.
            if (string.IsNullOrWhiteSpace(notificationsAsText))
            {
                Application.WriteInfoLine("Notification Templates - VALID");
            }
            else
            {
                Application.WriteInfoLine("Notification Templates - INVALID");
                Application.WriteEmptyLine();
                Application.WriteInfoLine(notificationsAsText);
            }
        }

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
