/*
 * Exception subtype with the standard constructors; DataTableExtension throws it when a null cell
 * is read as a non-nullable type.
 */
using System;

namespace VELTETOR.Utils
{
    [Serializable]
    public class InputDataProcessingException : Exception
    {
        public InputDataProcessingException()
        {
        }

        public InputDataProcessingException(string message) : base(message)
        {
        }

        public InputDataProcessingException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
