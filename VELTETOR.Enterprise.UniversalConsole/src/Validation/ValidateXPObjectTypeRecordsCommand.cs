/*
 * Command that checks the XPO type records in the database without logging in the system user.
 * Inside one unit of work it loads every XPObjectType record and lists each record whose
 * SystemType is null, giving its OID, type name and assembly name. If none match, it prints VALID;
 * otherwise it prints INVALID and the list through WriteErrorLine.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using System.Text;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Validation;

public class ValidateXPObjectTypeRecordsCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Validate all XPObjectType records in the database";

    #endregion Public Properties

    #region Public Constructors

    public ValidateXPObjectTypeRecordsCommand()
    {
        LoginSystemUserBeforeExecution = false;
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork())
        {
            // ToArray loads every record into memory before the loop runs.
            XPObjectType[] xpObjectTypes = uow.Query<XPObjectType>().ToArray();

            StringBuilder notNullableTypesSb = new();

            foreach (XPObjectType record in xpObjectTypes)
            {
                if (record.SystemType == null)
                {
                    // Each entry is one line, for example " - OID: 12, TypeName: X, AssemblyName:
                    // Y".
                    notNullableTypesSb.AppendLine($" - OID: {record.Oid}, TypeName: {record.TypeName}, AssemblyName: {record.AssemblyName}");
                }
            }

            // A length of 0 means no record matched, which includes an empty table, and that
            // reports VALID.
            if (notNullableTypesSb.Length == 0)
            {
                Application.WriteInfoLine("XPObjectTypes - VALID");
            }
            else
            {
                Application.WriteErrorLine("XPObjectTypes - INVALID");
                Application.WriteEmptyLine();
                Application.WriteErrorLine(notNullableTypesSb.ToString());
            }
        }

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
