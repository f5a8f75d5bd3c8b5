/*
 * Wraps the open and save file dialogs for picking files on disk, each showing one all-files
 * filter. The dialogs are disposed before returning, and the results come back as paths.
 */
using DevExpress.XtraEditors;
using System.IO;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Code.DMS;
public class DocumentUtils
{
    /// <summary>
    /// Returns the chosen paths, or an empty array on cancel, never null.
    /// </summary>
    public static string[] OpenMultiSelectFileDialog()
    {
        using (XtraOpenFileDialog openFileDialog = new XtraOpenFileDialog())
        {
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "All files (*.*)|*.*";
            openFileDialog.FilterIndex = 2;
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                return openFileDialog.FileNames;
            }
        }

        return System.Array.Empty<string>();
    }

    /// <summary>
    /// Returns the chosen path only if the file exists when the dialog closes; cancel or a missing
    /// file gives null.
    /// </summary>
    public static string? OpenSingleSelectFileDialog()
    {
        using (XtraOpenFileDialog openFileDialog = new XtraOpenFileDialog())
        {
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "All files (*.*)|*.*";
            openFileDialog.FilterIndex = 2;
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (File.Exists(openFileDialog.FileName))
                {
                    return openFileDialog.FileName;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns OK only when the chosen folder exists, and Abort when it does not, with filePath
    /// still set. Cancel sets filePath to an empty string.
    /// </summary>
    public static DialogResult SaveToFileDialog(out string filePath, string defaultFileName = "")
    {
        using (SaveFileDialog sfd = new SaveFileDialog())
        {
            sfd.FileName = defaultFileName;
            sfd.Filter = "All files (*.*)|*.*";

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                filePath = sfd.FileName;
                if (Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    return DialogResult.OK;
                }
                else return DialogResult.Abort;
            }

            filePath = "";
            return DialogResult.Cancel;
        }
    }
}
