/*
 * Outcome of one pushed item: its result, an optional exception and an optional path.
 */
using System;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public class PushResponseItem
{
    public InteractionResult Result    { get; set; }
    public Exception? Exception { get; set; }
    public String?    Path      { get; set; }

    public PushResponseItem()
    {
    }
}
