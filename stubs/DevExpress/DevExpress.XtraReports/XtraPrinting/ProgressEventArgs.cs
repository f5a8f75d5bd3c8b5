// Stands in for DevExpress.XtraPrinting.ProgressEventArgs (how far an export has come), written from this project's
// callers.
using System;

namespace DevExpress.XtraPrinting
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int position, int maximum)
        {
            Position = position;
            Maximum = maximum;
        }

        public int Position { get; }

        public int Maximum { get; }
    }
}
