/*
 * Builds a markup string for an info label on a monitoring diagram, wrapping localized text in
 * color and image tags. One entry point handles a design-time board and shows its version and
 * processing node count in gray. The other handles a running instance and, in white, also adds its
 * status with an icon and its diagnostic state. Both share one StringBuilder that is cleared at
 * the start of each call, so a returned string holds only that call's output. The instance path
 * also writes a label background color into the BoardColors object given to the constructor, so
 * callers read that color after building the text.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Text;
using VELTETOR.BOMES.Persistent;

namespace XAF.Module.Win.Controllers.MonitoringDesigner;

public class InfoTextBuilder
{
    private StringBuilder StringBuilder { get; } = new StringBuilder();
    private string Red { get; }
    private string Green { get; }
    private string Blue { get; }
    private string White { get; } = "white";
    private BoardColors Colors { get; }

    /// <summary>
    /// Turns each optional board color into an HTML color string through ColorTranslator, falling
    /// back to a named color when the value is unset. The BoardColors object is kept so the
    /// instance path can set its label background.
    /// </summary>
    public InfoTextBuilder(BoardColors colors)
    {
        Blue = colors.BlueColor.HasValue ? ColorTranslator.ToHtml(colors.BlueColor.Value) : "blue";
        Red = colors.RedColor.HasValue ? ColorTranslator.ToHtml(colors.RedColor.Value) : "red";
        Green = colors.GreenColor.HasValue ? ColorTranslator.ToHtml(colors.GreenColor.Value) : "green";

        Colors = colors;
    }

    public string BuildText(MonitoringBoardInstance instance) => BuildTextBoardInstance(instance);
    public string BuildText(MonitoringBoard board) => BuildTextBoard(board);

    private string BuildTextBoardInstance(MonitoringBoardInstance instance)
    {
        StringBuilder.Clear();
        // Opens the outer white color that the EndColor just before the return closes; every inner
        // StartColor has its own EndColor, so the tags stay nested.
        StartColor(White);
        GapBeforeImage();
        WriteText(Localization.LocalizationResource.InfoTextBuilder_BuildTextBoardInstance_OnlineView);
        // Status text and label background are written only when instance info exists; a status in
        // none of the three groups adds nothing and leaves the background unchanged.
        if (instance?.MonitoringBoardInstanceInfo != null)
        {
            if (instance.MonitoringBoardInstanceInfo.MonitoringBoardStatus == MonitoringBoardStatus.Running || instance.MonitoringBoardInstanceInfo.MonitoringBoardStatus == MonitoringBoardStatus.SuspiciouslyRunning)
            {
                GapBeforeImage();
                WriteImage("status-start-white");
                StartColor(White);
                WriteText(" " + GetLocalizedStatus(instance.MonitoringBoardInstanceInfo.MonitoringBoardStatus));
                EndColor();
                // Running states get green, paused states get the configured blue (which may be
                // unset), and stopped or detached states get a fixed red.
                Colors.MonitoringBoardInstanceLabelBackground = Color.FromArgb(45, 157, 39);
            }
            else if (instance.MonitoringBoardInstanceInfo.MonitoringBoardStatus == MonitoringBoardStatus.Paused || instance.MonitoringBoardInstanceInfo.MonitoringBoardStatus == MonitoringBoardStatus.PauseTimeExpired)
            {
                GapBeforeImage();
                WriteImage("status-pause-white");
                StartColor(White);
                WriteText(" " + GetLocalizedStatus(instance.MonitoringBoardInstanceInfo.MonitoringBoardStatus));
                EndColor();
                Colors.MonitoringBoardInstanceLabelBackground = Colors.BlueColor;
            }
            else if (instance.MonitoringBoardInstanceInfo.MonitoringBoardStatus == MonitoringBoardStatus.Stopped || instance.MonitoringBoardInstanceInfo.MonitoringBoardStatus == MonitoringBoardStatus.Detached)
            {
                GapBeforeImage();
                WriteImage("status-stop-white");
                StartColor(White);
                WriteText(" " + GetLocalizedStatus(instance.MonitoringBoardInstanceInfo.MonitoringBoardStatus));
                EndColor();
                Colors.MonitoringBoardInstanceLabelBackground = ColorTranslator.FromHtml("#ff3f1a");
            }
        }

        // With no instance info this takes the disabled branch, because the null-conditional
        // yields null and the coalesce turns it into false.
        if (instance.MonitoringBoardInstanceInfo?.IsDiagnosticEnabled ?? false)
        {
            GapBeforeImage();
            WriteImage("diagnostic-enabled-white");
            StartColor(White);
            WriteText(Localization.LocalizationResource.InfoTextBuilder_BuildTextBoardInstance_DiagnosticEnabled);
            EndColor();
        }
        else
        {
            GapBeforeImage();
            WriteImage("diagnostic-enabled-white");
            StartColor(White);
            WriteText(Localization.LocalizationResource.InfoTextBuilder_BuildTextBoardInstance_DiagnosticDisabled);
            EndColor();
        }

        GapBeforeImage();
        WriteText(string.Format(Localization.LocalizationResource.InfoTextBuilder_BuildTextBoard_Version0, instance.Version));
        GapBeforeImage();
        StartColor(White);
        // The number of the instance's processing nodes is what the label shows as licensed nodes.
        int licensedProcessingNodesCount = instance.ProcessingNodes.Count;
        WriteText(string.Format(Localization.LocalizationResource.InfoTextBuilder_BuildTextBoard_LicensedNodes0, licensedProcessingNodesCount));
        EndColor();
        
        EndColor();

        return StringBuilder.ToString();
    }

    private string BuildTextBoard(MonitoringBoard board)
    {
        StringBuilder.Clear();
        // The design view stays gray and writes no status, no diagnostic state and no background
        // color.
        StartColor("gray");
        GapBeforeImage();
        WriteText(Localization.LocalizationResource.InfoTextBuilder_BuildTextBoard_DesignView);
        GapBeforeImage();
        WriteText(string.Format(Localization.LocalizationResource.InfoTextBuilder_BuildTextBoard_Version0, board.Version));
        GapBeforeImage();
        int licensedProcessingNodesCount = board.ProcessingNodes.Count;
        WriteText(string.Format(Localization.LocalizationResource.InfoTextBuilder_BuildTextBoard_LicensedNodes0, licensedProcessingNodesCount));
        EndColor();

        return StringBuilder.ToString();
    }

    private void WriteImage(string imageName) => StringBuilder.Append($"<image={imageName}>");

    private void WriteText(string text) => StringBuilder.Append(text);

    private void StartColor(string color) => StringBuilder.AppendFormat("<color={0}>", color);

    private void EndColor() => StringBuilder.Append("</color>");

    /// <summary>
    /// Appends five spaces to separate a segment from the one before it.
    /// </summary>
    private void GapBeforeImage() => StringBuilder.Append(' ', 5);
    
    private static string GetLocalizedStatus(MonitoringBoardStatus status)
    {
        // For example, Running gives the key Enum_MonitoringBoardStatus_Running, looked up for the
        // current UI culture; if the resource is missing, GetString returns null and the enum name
        // itself is shown.
        string resourceKey = $"Enum_{nameof(MonitoringBoardStatus)}_{status}";
        return GeneratedLocalization.GetString(resourceKey, CultureInfo.CurrentUICulture) ?? status.ToString();
    }

    /// <summary>
    /// Reads the generated resources embedded in the assembly that defines MonitoringBoardStatus,
    /// created once for the class.
    /// </summary>
    private static readonly ResourceManager GeneratedLocalization = new ResourceManager("VELTETOR.BOMES.Persistent.Localization.GeneratedLocalization", typeof(MonitoringBoardStatus).Assembly);
}
