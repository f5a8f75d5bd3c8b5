/*
 * Command that validates all stored components in the database without logging in the system user.
 * It runs ApplicationValidator.ValidateAllStoredViews inside one unit of work and prints "Stored
 * Views - VALID" when the error text is empty or whitespace. Otherwise it prints INVALID and then
 * the text through WriteErrorLine.
 */
using VELTETOR.Enterprise.Validation;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Validation;

public class ValidateStoredComponentsCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Validate all stored components in the database";

    #endregion Public Properties

    #region Public Constructors

    public ValidateStoredComponentsCommand()
    {
        LoginSystemUserBeforeExecution = false;
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        ApplicationValidator validator = ApplicationValidator.CreateValidator();

        // One unit of work serves both the validation and the printing, and is disposed when the
        // block ends.
        using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork())
        {
            string userViewsAsText = validator.ValidateAllStoredViews(uow).PrintErrorText();

            // Whitespace-only text is treated as no errors.
            if (string.IsNullOrWhiteSpace(userViewsAsText))
            {
                Application.WriteInfoLine("Stored Views - VALID");
            }
            else
            {
                Application.WriteErrorLine("Stored Views - INVALID");
                Application.WriteEmptyLine();
                Application.WriteErrorLine(userViewsAsText);
            }
        }

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
