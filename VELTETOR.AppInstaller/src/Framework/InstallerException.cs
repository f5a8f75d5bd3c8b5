/*
 * Installer-specific exception with the three usual constructors, each forwarding message and
 * inner exception to Exception.
 */
using System;

namespace Installer.Framework
{
    [Serializable]
    class InstallerException : Exception
    {
        public InstallerException()
        {
        }

        public InstallerException(string message)
            : base(message)
        {
        }

        public InstallerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
