/*
 * Command that validates all reports in the database without logging in the system user. It runs
 * ApplicationValidator.ValidateAllReports inside one unit of work and prints VALID when the error
 * text is empty or whitespace. Otherwise it prints INVALID and then the text through
 * WriteErrorLine.
 */
using VELTETOR.Enterprise.Validation;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Validation;

public class ValidateReportsCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Validate all reports in the database";

    #endregion Public Properties

    #region Public Constructors

    public ValidateReportsCommand()
    {
        LoginSystemUserBeforeExecution = false;
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        ApplicationValidator validator = ApplicationValidator.CreateValidator();

        // The unit of work stays open until the result has been printed, and is disposed at the
        // end of the block.
        using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork())
        {
            string userViewsAsText = validator.ValidateAllReports(uow).PrintErrorText();

            if (string.IsNullOrWhiteSpace(userViewsAsText))
            {
                Application.WriteInfoLine("Reports - VALID");
            }
            else
            {
                // Failures go to the error output, while success goes to the info output.
                Application.WriteErrorLine("Reports - INVALID");
                Application.WriteEmptyLine();
                Application.WriteErrorLine(userViewsAsText);
            }
        }

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
