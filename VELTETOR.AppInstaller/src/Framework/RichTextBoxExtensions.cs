using System;
using System.Drawing;
using System.Windows.Forms;

namespace Installer.Framework
{
    /// <summary>
    /// The wizard pages' log box.
    /// </summary>
    internal static class RichTextBoxExtensions
    {
        /// <summary>
        /// Appends one line, coloured by its type, and keeps the end of the log in view. Safe to
        /// call from a worker thread: the line is handed to the box's UI thread. Each line also
        /// goes to the installer's log file.
        /// </summary>
        public static void UpdateLog(this RichTextBox richTextBox, string message, LogMessageType messageType = LogMessageType.Info)
        {
            if (richTextBox.InvokeRequired)
            {
                richTextBox.Invoke(new Action(() => richTextBox.UpdateLog(message, messageType)));
                return;
            }

            Logger.LogInfo(message);

            richTextBox.SelectionStart = richTextBox.TextLength;
            richTextBox.SelectionLength = 0;
            richTextBox.SelectionColor = messageType switch
            {
                LogMessageType.Error => Color.Firebrick,
                LogMessageType.Warning => Color.DarkOrange,
                _ => richTextBox.ForeColor
            };
            richTextBox.AppendText(message + Environment.NewLine);
            richTextBox.SelectionColor = richTextBox.ForeColor;
            richTextBox.ScrollToCaret();
        }
    }
}
