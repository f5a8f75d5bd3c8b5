/*
 * Collects per-item outcomes of a push and an overall result, capping how many items are kept.
 */
using System;
using System.Collections.Generic;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public class PushResponse
{
    public IPushRequest                  PushRequest { get; }
    public InteractionResult                Result           { get; private set; }
    public IReadOnlyList<PushResponseItem> Items            => ItemsInternal;
    public ProcessingFlow                  ProcessingFlow   => PushRequest.ProcessingFlow;
    public Boolean                         IsComplete       { get; internal set; } = true;

    private List<PushResponseItem> ItemsInternal { get; } = new();
    
    public PushResponse(IPushRequest request)
    {
        PushRequest = request;
    }

    public void AddItem(PushResponseItem item)
    {
        // A failing item turns a Success result into Fail; later successes never restore it.
        if (item.Result == InteractionResult.Fail && Result == InteractionResult.Success)
        {
            Result = InteractionResult.Fail;
        }

        // The first 1000 items of any kind are kept, then only failures until 1100. For example,
        // item 1001 is kept if it failed and dropped if it succeeded, and any drop clears
        // IsComplete.
        if (ItemsInternal.Count < 1000)
        {
            ItemsInternal.Add(item);
        }
        else if (item.Result == InteractionResult.Fail && ItemsInternal.Count < 1100)
        {
            ItemsInternal.Add(item); // Добавление ошибок, если список переполняется
        }
        else
        {
            IsComplete = false;
        }
    }
}
