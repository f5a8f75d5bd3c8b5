/*
 * Exception for a cancelled start that carries an integer return code alongside a fixed message.
 */
using System;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationBuilder
{
    public class XafStartCanceledException : Exception
    {
        public int ReturnCode { get; set; }
        public XafStartCanceledException(int returnCode) : base("Start was cancelled")
        {
            ReturnCode = returnCode;
        }
    }
}
