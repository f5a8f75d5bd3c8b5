/*
 * Extension methods on IElrivioSession that fill a new MonitoringBoard in the session with
 * generated test graphs of a chosen size. Each method creates the board, builds one chain of nodes
 * per loop step, ends each chain in a SignalStorage on which it calls EnsureMetric and then
 * assigns it to the board. ApplyNaiveLayout runs once, after all nodes exist. A count of zero or
 * less still returns a laid-out, empty board.
 */
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xpo;
using System;
using VELTETOR.Enterprise;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
	public static class PerformanceCaseBuilder
	{
		public static MonitoringBoard CreateSinusBoard( this IElrivioSession elrivioSession, int counterCount = 300 )
		{
			var monitoringBoard = new MonitoringBoard( elrivioSession.Session );

			for( var i = 1; i <= counterCount; i++ )
			{
				// Each provider runs on the every-second cron template, and its code is
				// zero-padded to four digits, so i = 7 gives SP-0007, while i = 12345 stays
				// SP-12345 because PadLeft never truncates.
				var sineProvider = new SineSignalProvider( elrivioSession.Session )
				{
					MonitoringBoard = monitoringBoard,
					Code = "SP-" + i.ToString().PadLeft(4, '0'),
					ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression( elrivioSession, "0/1 * * ? * * *" )
				};

				var storage = sineProvider.AttachOutputProcessingNode<SignalStorage>( out _ );
				storage.EnsureMetric( storage.Code, storage.Resource );
				storage.MonitoringBoard = monitoringBoard;
			}

			monitoringBoard.ApplyNaiveLayout();

			return monitoringBoard;
		}

		public static MonitoringBoard CreateFunctionNodeBoard( this IElrivioSession elrivioSession, int rootNodeCount = 30 )
		{
			var monitoringBoard = new MonitoringBoard( elrivioSession.Session );
			monitoringBoard.Name = "FunctionNode performance";

			for( var i = 1; i <= rootNodeCount; i++ )
			{
				var rootNode = new FunctionNode( elrivioSession.Session ) { Code = $"Perf_Root_{i}" };
				rootNode.SetCustomScript( "return 0;" );
				rootNode.MonitoringBoard = monitoringBoard;
				rootNode.ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression( elrivioSession, "0/1 * * ? * * *" );
				rootNode.Resource = Resource.GetUndefinedResource( elrivioSession );

				var currentNode = rootNode;

				// Each root gets five chained FunctionNodes, each feeding the next. The root
				// script returns 0 and each child adds 1 to its main input's last value, so the
				// value reaching storage is 5. A chain is root, five children and storage, seven
				// nodes, so the default 30 roots give 210.
				const int targetLevels = 5;

				for( var j = 1; j <= targetLevels; j++ )
				{
					var nextNode = currentNode.AttachOutputProcessingNode<FunctionNode>();
					nextNode.Code = $"Preft_Child_{i}_{j}";
					nextNode.SetCustomScript( "return MainInput.LastValue + 1;" );
					nextNode.MonitoringBoard = monitoringBoard;

					currentNode = nextNode; 
				}

				var storage = currentNode.AttachOutputProcessingNode<SignalStorage>( out _ );
				storage.EnsureMetric( storage.Code, storage.Resource );
				storage.MonitoringBoard = monitoringBoard;
			}

			monitoringBoard.ApplyNaiveLayout();

			return monitoringBoard;
		}
		public static MonitoringBoard CreateDeadlockBoard( this IElrivioSession elrivioSession, int rootNodeCount = 100 )
		{
			var monitoringBoard = new MonitoringBoard( elrivioSession.Session );
			monitoringBoard.Name = "Deadlock test board";

			for( var i = 1; i <= rootNodeCount; i++ )
			{
				var rootNode = new FunctionNode( elrivioSession.Session ) { Code = $"Single_value_generator_{i}", Name = $"Single value generator ({i})" };
				rootNode.SetCustomScript( "1" );
				rootNode.MonitoringBoard = monitoringBoard;
				rootNode.ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression( elrivioSession, "0/1 * * ? * * *" );
				rootNode.Resource = Resource.GetUndefinedResource( elrivioSession );

				var signalStorage = rootNode.AttachOutputProcessingNode<SignalStorage>( out _ );

				// The storage output feeds a minute-level Count aggregate over FlowType.Specific
				// on the five-second cron template, which writes into its own SignalStorage. That
				// makes four nodes per root, 400 with the default count.
				var aggregate = signalStorage.AttachOutputProcessingNode<FunctionNode>( out _, FlowType.Specific );
				aggregate.Code = $"Aggregate_by_minute_{i}";
				aggregate.Name = $"Aggregate by minute ({i})";
				aggregate.InputAggregationLevel = AggregationLevel.Minute;
				aggregate.FunctionNodeMode = FunctionNodeMode.Count;
				aggregate.MonitoringBoard = monitoringBoard;
				aggregate.ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression( elrivioSession, "0/5 * * ? * * *" );

				aggregate.AttachOutputProcessingNode<SignalStorage>( out _ );

				signalStorage.EnsureMetric( signalStorage.Code, signalStorage.Resource );
				signalStorage.MonitoringBoard = monitoringBoard;
			}

			monitoringBoard.ApplyNaiveLayout();

			return monitoringBoard;
		}
	}
}
