using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.BOMES.Persistent.Tests;

/// <summary>Housekeeping and interop of the boards.</summary>
public class HousekeepingTests
{
    [Fact]
    public void BoardJsonExportImportRoundTrip()
    {
        var factory = BoardRunnerTests.CreateServer();
        string json;
        int originalId;
        using (var uow = factory.CreateUnitOfWork())
        {
            var board = uow.CreateSinusBoard(2);
            board.Name = "Sine";
            uow.CommitChanges();
            json = board.ToJsonString();
            originalId = board.Id;
        }

        using (var uow = factory.CreateUnitOfWork())
        {
            var copy = uow.RestoreMonitoringBoardFromJson(json, "Sine copy");
            uow.CommitChanges();
            Assert.NotEqual(originalId, copy.Id);
            Assert.Equal("Sine copy", copy.Name);
            Assert.Equal(4, copy.ProcessingNodes.Count);
            Assert.Equal(2, copy.ProcessingNodes.OfType<SignalStorage>().Count(s => s.GetInputs().Single().ProcessingFlow.ProcessingFlowOutput.OutputFromNode is SineSignalProvider));
        }
    }
}
