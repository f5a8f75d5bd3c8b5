/*
 * Merges child push responses into one response for the node where the request's processing flow
 * enters, prefixing each child item's path with that node's code. Completion can only drop from
 * true to false as children are added. BuildResponse copies the collected items and completion
 * flag into a fresh response for the same request.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions
{
    public class PushResponseBuilder
    {
        public InteractionResult Result => Response.Result;
        public ProcessingFlow Flow => PushRequest.ProcessingFlow;
        public IPushRequest PushRequest => Response.PushRequest;
        private PushResponse Response { get; }
        private string CurrentPath { get; }

        public PushResponseBuilder(IPushRequest request)
        {
            Response = new PushResponse(request);
            CurrentPath = Flow.ProcessingFlowInput.InputToNode.Code;
        }

        /// <summary>
        /// Assigns only while the flag is true, so once false it stays false and one incomplete
        /// child marks the whole result incomplete.
        /// </summary>
        private void TryUpdateIsComplete(bool isComplete)
        {
            if (Response.IsComplete)
            {
                Response.IsComplete = isComplete;
            }
        }

        public void Add(PushResponse response)
        {
            TryUpdateIsComplete(response.IsComplete);


            foreach (PushResponseItem responseItem in response.Items)
            {
                // Rewrites the child's item in place, e.g. node code "A" and path "B/C" become
                // "A/B/C".
                responseItem.Path = CurrentPath + "/" + responseItem.Path;
                Response.AddItem(responseItem);
            }
        }

        public void AddRange(IEnumerable<PushResponse> responses)
        {
            if (responses != null)
            {
                foreach (PushResponse response in responses)
                {
                    Add(response);
                }
            }
        }

        public PushResponse BuildResponse()
        {
            PushResponse pushResponse = new PushResponse(PushRequest);
            pushResponse.IsComplete = Response.IsComplete;
            foreach (PushResponseItem responseItem in Response.Items)
            {
                pushResponse.AddItem(responseItem);
            }

            // With nothing collected, the node itself is reported as a success at its own path.
            if (pushResponse.Items.Count == 0)
            {
                pushResponse.AddItem(new PushResponseItem
                {
                    Exception = null,
                    Path = CurrentPath,
                    Result = InteractionResult.Success
                });
            }

            return pushResponse;
        }

        /// <summary>
        /// Records a failure at this node's path and leaves IsComplete unchanged.
        /// </summary>
        public void Add(Exception ex)
        {
            Response.AddItem(new PushResponseItem()
            {
                Result = InteractionResult.Fail,
                Exception = ex,
                Path = CurrentPath
            });
        }
    }
}
