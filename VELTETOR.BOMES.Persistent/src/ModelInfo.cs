using VELTETOR.BOMES.Persistent.FactoryData;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Model-wide values and set-up of the BOMES business model.
/// </summary>
public static class ModelInfo
{
    /// <summary>
    /// The date that stands for "no date" in the model (the one of the platform).
    /// </summary>
    public static DateTime ZERO_DATE_TIME => ModelSetup.ZERO_DATE_TIME;

    /// <summary>
    /// Registers the processing node kinds when the data layer starts, so that a node class
    /// missing in <see cref="ProcessingNodeType"/> fails at start and not at the first board.
    /// </summary>
    public static void InitializeModel()
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ProcessingNodeSetup).TypeHandle);
    }

    /// <summary>
    /// A node saved without a board joins the board its session runs (the one the runner loaded
    /// into that session); a node that has a board keeps it.
    /// </summary>
    public static void TryAssignMonitoringBoard(ProcessingNode processingNode)
    {
        if (processingNode.MonitoringBoard is null
            && processingNode.ElrivioSession.GetCurrentMonitoringBoard() is { } monitoringBoard)
        {
            processingNode.MonitoringBoard = monitoringBoard;
        }
    }
}
