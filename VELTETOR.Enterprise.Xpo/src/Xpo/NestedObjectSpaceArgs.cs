/*
 * Event data for a newly created nested object space; the constructor rejects a null object space
 * through ElrivioArgumentException.ThrowIfNull.
 */
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Xpo
{
    public class NestedObjectSpaceArgs : EventArgs
    {
        public IElrivioNestedObjectSpace NestedObjectSpace { get; }

        public NestedObjectSpaceArgs(IElrivioNestedObjectSpace nestedObjectSpace)
        {
            ElrivioArgumentException.ThrowIfNull(nestedObjectSpace, nameof(nestedObjectSpace));
            NestedObjectSpace = nestedObjectSpace;
        }
    }
}
