using VELTETOR.Data;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using Xunit;

namespace VELTETOR.Enterprise.DatabaseBuilder.Tests;

// Update scripts of the program, found by UpgradeDatabase in the builder's assembly.
public abstract class RecordingScript : UpdateScript
{
    public static readonly List<(Version Version, object Database)> Executed = new();

    public override void Execute(IAdoWrapper adoWrapper, IStandardOutput output) => Executed.Add((Version, adoWrapper.GetScalar("SELECT current_database()")));
}

public sealed class Script_1_0_0 : RecordingScript { protected override Version GetScriptVersion() => new(1, 0, 0); }

public sealed class Script_2_0_0 : RecordingScript { protected override Version GetScriptVersion() => new(2, 0, 0); }

public sealed class Script_1_0_1 : RecordingScript { protected override Version GetScriptVersion() => new(1, 0, 1); }

public class UpgradeTests
{
    /// <summary>
    /// UpgradeDatabase reads the version of the database from ModuleInfo ("XAFModule") and runs, in version
    /// order and on that database, only the update scripts newer than it; then updates the schema.
    /// </summary>
    [Fact]
    public void UpgradeDatabaseRunsScriptsNewerThanTheStoredVersion()
    {
        using var database = new TestDatabase();
        var builder = new AppDataBuilder(database.Factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        builder.ImportInitialData(ElrivioLanguage.EN, ElrivioRegionalFormat.US, false);
        using (var unitOfWork = database.Factory.CreateUnitOfWork())
        {
            _ = new ModuleInfo(unitOfWork.Session) { Name = "XAFModule", Version = "1.0.0" };
            unitOfWork.CommitChanges();
        }
        RecordingScript.Executed.Clear();

        builder.UpgradeDatabase();

        Assert.Equal(new[] { (new Version(1, 0, 1), (object)database.Name), (new Version(2, 0, 0), database.Name) }, RecordingScript.Executed);
    }
}
