// Stands in for DevExpress.Data.Utils.SafeClipboardWin (the Windows clipboard, written to without failing when another
// program holds it), written from this project's callers: 027's grid copies a cell's display text.
#if NETFRAMEWORK
using System.Runtime.InteropServices;
using System.Threading;

namespace DevExpress.Data.Utils
{
    public class SafeClipboardWin
    {
        private const int Attempts = 10;

        public static SafeClipboardWin Instance { get; } = new SafeClipboardWin();

        /// <summary>Puts the text on the clipboard; while another program holds it, tries again a few times and then gives up.</summary>
        public void SetText(string text)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    System.Windows.Forms.Clipboard.SetText(text);
                    return;
                }
                catch (ExternalException) when (attempt < Attempts)
                {
                    Thread.Sleep(50);
                }
                catch (ExternalException)
                {
                    return;
                }
            }
        }
    }
}
#endif
