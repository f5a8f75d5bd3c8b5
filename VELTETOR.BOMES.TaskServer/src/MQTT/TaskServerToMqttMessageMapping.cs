/*
 * Routes MQTT requests about monitoring boards to the MonitoringBoardRunner singleton and
 * publishes the replies through the same MQTT server. RegisterAllActions binds topic filters to
 * handlers, with a + segment carrying the board id. Each handler parses the incoming topic with
 * MqttTopicParser, calls the runner, and serializes a JSON reply to the topic chosen by
 * CreateResponseTopic. On success it then republishes the licensed running-node count. Failures
 * are logged and, except in ExecuteAsync and RunningNodesCountResponseAsync, answered with an
 * error payload on the same response topic; every outgoing message passes through
 * InjectResponseAsync.
 */
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.Messaging;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using MQTTnet;
using MQTTnet.Server;
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.TaskServer.MQTT
{
    public static class TaskServerToMqttMessageMapping
    {
        /// <summary>
        /// Entry point for wiring handlers onto the server; it has to run before requests can reach
        /// any handler here.
        /// </summary>
        internal static void RegisterAllActions(this Mqtt4TaskServer mqtt4TaskServer)
        {
            mqtt4TaskServer.RegisterStartStopPauseAction();
        }

        /// <summary>
        /// Shared handler for the Start, Stop and Pause filters; the operation comes from the
        /// topic, so one method serves all three.
        /// </summary>
        private static async Task StartStopPauseAsync(MqttMessageArgs args)
        {
            var logger = ElrivioLogger.Get(typeof(TaskServerToMqttMessageMapping));
            // Declared outside the try so the value read from the topic is kept through the rest
            // of the method.
            var boardId = 0;

            try
            {
                var mqttMessage = args.Message;
                var fromMqttTopic = new MqttTopicParser(mqttMessage.Topic);
                boardId = fromMqttTopic.GetMonitoringBoardId();

                var operation = fromMqttTopic.GetMonitoringBoardOperation();

                // The session is used only for the lookup and is disposed before the runner is
                // called, so no database session stays open across the transition.
                using (var unitOfWork = args.UnitOfWorkFactory.CreateSession())
                {
                    // Projects only Id, Guid and startup type into an anonymous object, which is
                    // enough for the existence and disabled checks without loading the whole
                    // entity.
                    var boardInstance = await new ElrivioXPQuery<MonitoringBoardInstance>(unitOfWork)
                        .Where(x => x.Id == boardId)
                        .Select(i => new
                        {
                            i.Id,
                            i.Guid,
                            i.MonitoringBoardStartupType
                        })
                        .FirstOrDefaultAsync();
                    if (boardInstance == null)
                    {
                        throw new InvalidOperationException($"{nameof(MonitoringBoardInstance)} " +
                            $"with Id {boardId} was not found in database.");
                    }

                    // Only Start is refused for a disabled board; Stop and Pause go through to the
                    // runner, so a disabled board that is still loaded can be brought down.
                    if (operation == MonitoringBoardOperation.Start
                        && boardInstance.MonitoringBoardStartupType == MonitoringBoardStartupType.Disabled)
                    {
                        //// Disabled
                        var message = $"{nameof(MonitoringBoardInstance)} with " +
                            $"Guid {boardInstance.Guid} and Id {boardInstance.Id} is DISABLED. " +
                            $"Disabled boards can not be managed by {nameof(MonitoringBoardRunner)}.";
                        throw new InvalidOperationException(message);
                    }

                    // Takes the id from the stored row; since the query filtered on Id == boardId,
                    // the value is the same one that was parsed.
                    boardId = boardInstance.Id;
                }

                MonitoringBoardTransitionResult result;
                if (operation == MonitoringBoardOperation.Start)
                {
                    result = await MonitoringBoardRunner.Instance.StartMonitoringBoardAsync(boardId);
                }
                else if (operation == MonitoringBoardOperation.Pause)
                {
                    result = await MonitoringBoardRunner.Instance.PauseMonitoringBoardAsync(boardId);
                }
                else if (operation == MonitoringBoardOperation.Stop)
                {
                    result = await MonitoringBoardRunner.Instance.StopMonitoringBoardAsync(boardId);
                }
                else
                {
                    // An operation the parser returns that is not Start, Pause or Stop ends up in
                    // the catch and is answered as a transition error.
                    throw ElrivioNotSupportedException.Create(operation);
                }


                // Start/stop/pause replies go to the request's ResponseTopic when present, else to
                // the derived topic, as the error path below does.
                var response = new MonitoringBoardTransitionResponse
                {
                    Detail = result!.Detail,
                    TransitionResult = result.ResultType
                };

                var builder = new MqttApplicationMessageBuilder()
                    .WithTopic(args.Message.CreateResponseTopic())
                    .WithPayload(JsonSerializer.Serialize(response));

                // The count is published only after the reply. If that publish throws, the catch
                // below also sends an error reply on the same response topic.
                await args.Server.InjectResponseAsync(builder);
                await PublishRunningNodesCountAsync(args.Server);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                // Errors use the MonitoringBoardTransitionResponse shape, as successes do, so
                // Start/Stop/Pause callers always parse one type. Other handlers send a bare
                // ErrorResponse instead.
                await args.Server.InjectTransitionBoardErrorResponseAsync(args.Message.CreateResponseTopic(), ex.Message);
            }
        }

        /// <summary>
        /// Read-only request: returns the runner's status detail for the board id in the topic,
        /// serialized as it is without a transition wrapper.
        /// </summary>
        private static async Task StatusAsync(MqttMessageArgs args)
        {
            var requestMessage = args.Message;
            var mqttServer = args.Server;

            try
            {
                var fromMqttTopic = new MqttTopicParser(requestMessage.Topic);
                var boardId = fromMqttTopic.GetMonitoringBoardId();
                var status = MonitoringBoardRunner.Instance.GetMonitoringBoardStatusDetail(boardId);

                var builder = new MqttApplicationMessageBuilder()
                    .WithTopic(requestMessage.CreateResponseTopic())
                    .WithPayload(JsonSerializer.Serialize(status));

                await mqttServer.InjectResponseAsync(builder);
                await PublishRunningNodesCountAsync(mqttServer);
            }
            catch (Exception ex)
            {
                var logger = ElrivioLogger.Get(typeof(TaskServerToMqttMessageMapping));
                logger.LogError(ex);
                await mqttServer.InjectErrorResponseAsync(requestMessage.CreateResponseTopic(), ex.Message);
            }
        }

        /// <summary>
        /// Serves both the EnableDiagnostic and DisableDiagnostic filters. IsDiagnosticEnabled
        /// reads which one matched from the topic, and the reply always reports Success unless the
        /// runner throws.
        /// </summary>
        private static async Task DiagnosticAsync(MqttMessageArgs args)
        {
            var requestMessage = args.Message;
            var mqttServer = args.Server;

            try
            {
                var fromMqttTopic = new MqttTopicParser(requestMessage.Topic);

                var boardId = fromMqttTopic.GetMonitoringBoardId();
                var diagnosticEnabled = fromMqttTopic.IsDiagnosticEnabled();
                var detail = await MonitoringBoardRunner
                    .Instance
                    .UpdateDiagnosticAsync(boardId, diagnosticEnabled);

                var response = new MonitoringBoardTransitionResponse
                {
                    Detail = detail,
                    TransitionResult = MonitoringBoardTransitionResultType.Success
                };

                var builder = new MqttApplicationMessageBuilder()
                    .WithTopic(requestMessage.CreateResponseTopic())
                    .WithPayload(JsonSerializer.Serialize(response));

                await mqttServer.InjectResponseAsync(builder);
                await PublishRunningNodesCountAsync(mqttServer);
            }
            catch (Exception ex)
            {
                var logger = ElrivioLogger.Get(typeof(TaskServerToMqttMessageMapping));
                logger.LogError(ex);
                await mqttServer.InjectErrorResponseAsync(requestMessage.CreateResponseTopic(), ex.Message);
            }
        }

        /// <summary>
        /// Redeploys a board: stops its loaded entries, re-reads the persisted board, then starts
        /// it or reports its status depending on its startup type.
        /// </summary>
        private static async Task DeployAsync(MqttMessageArgs args)
        {
            var requestMessage = args.Message;
            var mqttServer = args.Server;

            try
            {
                var fromMqttTopic = new MqttTopicParser(requestMessage.Topic);

                var boardId = fromMqttTopic.GetMonitoringBoardId();

                // Every loaded entry whose MonitoringBoard has this id is stopped before the board
                // is read again; ToArray takes a snapshot so the stop calls cannot change the
                // collection while it is enumerated. Each stop is awaited, so it has finished
                // before the new start begins.
                foreach (var p in MonitoringBoardRunner.Instance.MonitoringBoards.Values.Where(x => x.MonitoringBoard is not null && x.MonitoringBoard.Id == boardId).ToArray())
                {
                    // Stops by the loaded entry's own Id, not by boardId, so each matching entry
                    // is stopped individually.
                    await MonitoringBoardRunner.Instance.StopMonitoringBoardAsync(p.Id);
                }

                MonitoringBoardTransitionResponse result = null;
                using (var elrivioSession = args.UnitOfWorkFactory.CreateSession())
                {
                    // Loading by key in a fresh session after the stops means the start below
                    // works from the stored board definition, not from the stopped in-memory
                    // entry.
                    var board = await elrivioSession.GetObjectByKeyAsync<MonitoringBoard>(boardId);
                    if (board.IsNullOrDeleted())
                        throw new InvalidOperationException("Board was not found!");

                    // Only boards with the Boot startup type are started again on deploy. Any
                    // other startup type leaves the board stopped and replies with its status
                    // detail and Success.
                    if (board.MonitoringBoardStartupType == MonitoringBoardStartupType.Boot)
                    {
                        var transitionResult = await MonitoringBoardRunner.Instance
                            .StartMonitoringBoardAsync(board);

                        result = new MonitoringBoardTransitionResponse
                        {
                            Detail = transitionResult.Detail,
                            TransitionResult = transitionResult.ResultType
                        };
                    }
                    else
                    {
                        result = new MonitoringBoardTransitionResponse
                        {
                            Detail = board.GetMonitoringBoardStatusDetail(),
                            TransitionResult = MonitoringBoardTransitionResultType.Success
                        };
                    }
                }
                var builder = new MqttApplicationMessageBuilder()
                    .WithTopic(requestMessage.CreateResponseTopic())
                    .WithPayload(JsonSerializer.Serialize(result));

                await mqttServer.InjectResponseAsync(builder);
                await PublishRunningNodesCountAsync(mqttServer);
            }
            catch (Exception ex)
            {
                var logger = ElrivioLogger.Get(typeof(TaskServerToMqttMessageMapping));
                logger.LogError(ex);
                await mqttServer.InjectErrorResponseAsync(requestMessage.CreateResponseTopic(), ex.Message);
            }
        }

        /// <summary>
        /// Fire-and-forget execution of one node: no reply is published on success or failure, and
        /// errors only reach the log.
        /// </summary>
        private static async Task ExecuteAsync(MqttMessageArgs args)
        {
            var mqttMessage = args.Message;
            var mqttServer = args.Server;

            try
            {
                var fromMqttTopic = new MqttTopicParser(mqttMessage.Topic);
                var boardId = fromMqttTopic.GetMonitoringBoardId();
                // The node id is the integer at position 5 as MqttTopicParser counts the topic
                // segments, matching the second + in the Execute filter.
                var nodeId = fromMqttTopic.GetInteger(5);

                var node = MonitoringBoardRunner
                    .Instance
                    .GetLoadedProcessingNode(nodeId);

                // Runs before the type check, so a node whose board state fails
                // CheckMonitoringBoardStatus throws before any execution is attempted.
                node.CheckMonitoringBoardStatus();
                // Any loaded node that is not an ExecutableNode throws here, and the catch only
                // logs it.
                var executableNode = node.ThrowIfNotType<ExecutableNode>(nameof(node));
                await executableNode.ExecuteAsync();
                await PublishRunningNodesCountAsync(mqttServer);
            }
            catch (Exception ex)
            {
                var logger = ElrivioLogger.Get(typeof(TaskServerToMqttMessageMapping));
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Lets other services ask for the licensed running-node count on demand. The answer goes
        /// to the fixed RunningNodesCount response topic, not to a topic derived from the request.
        /// </summary>
        public static async Task RunningNodesCountResponseAsync(MqttMessageArgs args)
        {
            var requestMessage = args.Message;
            var mqttServer = args.Server;

            try
            {
                await PublishRunningNodesCountAsync(mqttServer);
            }
            catch (Exception ex)
            {
                var logger = ElrivioLogger.Get(typeof(TaskServerToMqttMessageMapping));
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// This topic is used by tasks-server to receive start-stop-pause action from other services. 
        /// </summary>
        private static void RegisterStartStopPauseAction(this Mqtt4TaskServer mqtt4TaskServer)
        {
            /// Starts monitoring board with guid topic
            /// For instance: [sender-guid]/BOMES/MonitoringService/DEFAULT/3/Start/Request
            string code = MonitoringService.GetCurrentMonitoringServiceCode("DEFAULT");
            // The + is the MQTT single-level wildcard; it matches the board id segment that
            // MqttTopicParser later reads back. The code segment scopes every filter to this
            // service instance.
            mqtt4TaskServer.RegisterAction($"BOMES/MonitoringService/{code}/+/Start/Request",
                StartStopPauseAsync);
            mqtt4TaskServer.RegisterAction($"BOMES/MonitoringService/{code}/+/Stop/Request",
                StartStopPauseAsync);
            mqtt4TaskServer.RegisterAction($"BOMES/MonitoringService/{code}/+/Pause/Request",
                StartStopPauseAsync);
            mqtt4TaskServer.RegisterAction($"BOMES/MonitoringService/{code}/+/Status/Request",
                StatusAsync);
            mqtt4TaskServer.RegisterAction($"BOMES/MonitoringService/{code}/+/EnableDiagnostic/Request",
                DiagnosticAsync);
            mqtt4TaskServer.RegisterAction($"BOMES/MonitoringService/{code}/+/DisableDiagnostic/Request",
                DiagnosticAsync);
            // This filter has two wildcards, board id and node id, so it has one more segment than
            // the other board filters.
            mqtt4TaskServer.RegisterAction($"BOMES/MonitoringService/{code}/+/Execute/+/Request",
                ExecuteAsync);
            mqtt4TaskServer.RegisterAction($"BOMES/MonitoringService/{code}/+/Deploy/Request",
                DeployAsync);
            // This filter has no board segment, so it is not tied to any one board.
            mqtt4TaskServer.RegisterAction($"BOMES/MonitoringService/{code}/RunningNodesCount/Request",
                RunningNodesCountResponseAsync);
        }

        /// <summary>
        /// The payload is the count's ToString text, not JSON, on a topic fixed per service code,
        /// so subscribers see every update whichever request caused it.
        /// </summary>
        private static async Task PublishRunningNodesCountAsync(MqttServer mqttServer)
        {
            string serviceCode = MonitoringService.GetCurrentMonitoringServiceCode("DEFAULT");
            string publishTopic = $"BOMES/MonitoringService/{serviceCode}/RunningNodesCount/Response";

            var runningProcessingNodes = MonitoringBoardRunner.Instance.GetRunningProcessingNodes();
            // The count published is what GetLicesedNodeCount returns for the running nodes, not
            // the raw number of running nodes.
            var licesedNodeCount = MonitoringBoardRunner.Instance.GetLicesedNodeCount(runningProcessingNodes);

            var builder = new MqttApplicationMessageBuilder()
                .WithTopic(publishTopic)
                .WithPayload(licesedNodeCount.ToString());

            await mqttServer.InjectResponseAsync(builder);
        }

        /// <summary>
        /// Builds a transition reply that carries an error. Error.Code is the integer value of
        /// resultType, and the same value is set as TransitionResult, with ProcessingError as the
        /// default.
        /// </summary>
        private static Task InjectTransitionBoardErrorResponseAsync(this MqttServer mqttServer, string responseTopic, string errorMessage, MonitoringBoardTransitionResultType resultType = MonitoringBoardTransitionResultType.ProcessingError)
        {
            var response = new MonitoringBoardTransitionResponse
            {
                Error = new ErrorResponse
                {
                    Code = (int)resultType,
                    Message = errorMessage
                },
                TransitionResult = resultType
            };

            var builder = new MqttApplicationMessageBuilder()
                .WithTopic(responseTopic)
                .WithPayload(JsonSerializer.Serialize(response));

            return mqttServer.InjectResponseAsync(builder);
        }

        /// <summary>
        /// Generic error reply used by every handler except Start/Stop/Pause; its code defaults to
        /// 500.
        /// </summary>
        private static Task InjectErrorResponseAsync(this MqttServer mqttServer, string responseTopic, string errorMessage, int errorCode = 500)
        {
            var response = new ErrorResponse
            {
                Code = errorCode,
                Message = errorMessage
            };

            var builder = new MqttApplicationMessageBuilder()
                .WithTopic(responseTopic)
                .WithPayload(JsonSerializer.Serialize(response));

            return mqttServer.InjectResponseAsync(builder);
        }


        /// <summary>
        /// Single exit point for outgoing messages: the builder is built only here, just before
        /// injection.
        /// </summary>
        private static Task InjectResponseAsync(this MqttServer mqttServer, MqttApplicationMessageBuilder builder)
        {
            var responseMessage = builder.Build();
            return mqttServer.InjectApplicationMessageAsync(responseMessage);
        }

        private static Task InjectApplicationMessageAsync(this MqttServer mqttServer, MqttApplicationMessage responseMessage)
        {
            // Wrapping the message as injected lets the server deliver it to subscribers as though
            // a client with id DEFAULT had published it.
            var injectedMessage = new InjectedMqttApplicationMessage(responseMessage);
            injectedMessage.SenderClientId = "DEFAULT";
            return mqttServer.InjectApplicationMessage(injectedMessage);
        }

        /// <summary>
        /// For example, a request that carries a ResponseTopic gets its reply there. One with an
        /// empty or whitespace ResponseTopic, or a call with ignoreResponseTopic set, gets a topic
        /// derived from the request topic.
        /// </summary>
        public static string CreateResponseTopic(this MqttApplicationMessage requestMessage, bool ignoreResponseTopic = false)
        {
            ElrivioArgumentException.ThrowIfNull(requestMessage, nameof(requestMessage));

            if (!string.IsNullOrWhiteSpace(requestMessage.ResponseTopic) && !ignoreResponseTopic)
            {
                return requestMessage.ResponseTopic;
            }

            // Topic is dereferenced with the null-forgiving operator; a null or empty topic is
            // then refused by the argument check in ConvertRequestToResponseTopic.
            return ConvertRequestToResponseTopic(requestMessage.Topic!);
        }

        public static string ConvertRequestToResponseTopic(string requestTopic)
        {
            ElrivioArgumentException.ThrowIfNullOrEmpty(requestTopic, nameof(requestTopic));

            // The check is case-sensitive and ordinal by default, so a topic ending in /request or
            // /Request/ is rejected with InvalidOperationException.
            if (!requestTopic.EndsWith("/Request"))
            {
                throw new InvalidOperationException($"Topic {requestTopic} can not be converted to response topic. Request topic must end with /Request string.");
            }

            // The trailing /Request is trimmed and /Response appended, so
            // ...DEFAULT/3/Status/Request yields ...DEFAULT/3/Status/Response.
            return $"{requestTopic.TrimEnd("/Request")}/Response";
        }
    }
}
