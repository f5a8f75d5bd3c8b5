/*
 * Event arguments a handler fills before a report preview opens, able to cancel it with a message.
 */
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Code.Reports {
    public class BeforeShowPreviewArgs : CancelEventArgs {
        public string CancelMessage { get; set; }
        public string InPlaceReportCode { get; set; }
        public bool IsPrintPreviewEnabled {
            get {
                return isPrintPreviewEnabled;
            }
            set {
                isPrintPreviewEnabled = value;
            }
        }
        /// <summary>
        /// Defaults to true, so preview stays enabled unless a handler turns it off.
        /// </summary>
        private bool isPrintPreviewEnabled = true;

        public string PrinterNameForPrintWithoutPreview { get; set; }
    }
}
