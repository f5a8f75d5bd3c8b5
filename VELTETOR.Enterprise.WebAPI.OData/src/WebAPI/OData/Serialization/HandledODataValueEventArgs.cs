/*
 * Flags handed to the write-value hook in ODataJsonParser. By default ShouldValueBeHandled is
 * true, so the hook's returned value is applied, and IsValueModified starts as false.
 */
using System;

namespace VELTETOR.Enterprise.WebAPI.OData.Serialization
{
    public class HandledODataValueEventArgs : EventArgs
    {
        public bool ShouldValueBeHandled { get; set; }

        public bool IsValueModified { get; set; }

        public HandledODataValueEventArgs()
        {
            IsValueModified = false;
            ShouldValueBeHandled = true;
        }

        public HandledODataValueEventArgs(bool defaultShouldValueBeHandled, bool defaultIsValueModified)
        {
            IsValueModified = defaultIsValueModified;
            ShouldValueBeHandled = defaultShouldValueBeHandled;
        }
    }
}
