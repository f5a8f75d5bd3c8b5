/*
 * A pull request carrying only the flow and creation time.
 */
using System;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public class PingPullRequest : PullRequest
{
    internal PingPullRequest(ProcessingFlow flow, DateTime? dateCreated) : base(flow, dateCreated) { }
}
