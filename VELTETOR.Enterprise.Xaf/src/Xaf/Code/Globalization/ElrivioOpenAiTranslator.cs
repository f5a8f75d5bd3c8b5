/*
 * Translates XAF localization captions (navigation items, actions, enums with their members,
 * classes with their members) through the OpenAI Assistants v2 thread API. TranslateAsync flattens
 * the model into TranslatorRow items, queues them and sends them in batches of Options.BatchSize.
 * HandleCore numbers each batch, calls ProcessBatchAsync and hands back the rows that came back
 * untranslated, which are queued again. ProcessBatchAsync creates a thread, posts the instructions
 * and the rows, starts a run, polls it, reads the assistant reply, parses key/translation pairs
 * and deletes the thread. Progress and failures are written into the XafTranslationResult, and the
 * single HttpClient holds the shared auth headers until Dispose.
 */
using DevExpress.Drawing;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Xpo;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.Xaf.Code.Globalization
{
    public class ElrivioOpenAiTranslator : IDisposable
    {

        /// <summary>
        /// One client per translator instance; its default headers are set once in the constructor
        /// so every thread, message and run request below carries the bearer key and the beta
        /// header without adding them per call.
        /// </summary>
        private readonly HttpClient _httpClient;

        public ElrivioOpenAiTranslator(ElrivioOpenAiTranslatorOptions options)
        {
            Options = options;
            var handler = new HttpClientHandler();
            _httpClient = new HttpClient(handler);
            // The timeout applies to each individual HTTP request, not to the whole translation;
            // the total wait for a run is bounded separately by the polling loop in
            // WaitForRunCompletionAsync.
            _httpClient.Timeout = TimeSpan.FromMinutes(5);
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Options.ApiKey);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Opts into version 2 of the Assistants beta, which the threads, messages and runs
            // endpoints used in this class are called against.
            _httpClient.DefaultRequestHeaders.Add("OpenAI-Beta", "assistants=v2");
        }


        public bool IsDisposed { get; private set; }
        public ElrivioOpenAiTranslatorOptions Options { get; }

        /// <summary>
        /// Standard dispose pattern: IsDisposed makes repeated calls harmless, and the HttpClient
        /// is released only on the explicit Dispose path (disposing == true).
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects)
                    _httpClient.Dispose();
                }
                IsDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does not rethrow failures from the batching loop: any exception is logged and added to
        /// result.Errors, and translations stored by batches that already succeeded stay in
        /// result.Translations.
        /// </summary>
        public async Task<XafTranslationResult> TranslateAsync(LocalizationModelAspect model, CancellationToken cancellationToken = default)
        {
            var result = new XafTranslationResult(model);
            WriteLog(result, $"Starting TranslateAsync (NavigationItems: {model.NavigationItems?.Count ?? 0}, XafActions: {model.XafActions?.Count ?? 0}, Enums: {model.Enums?.Count ?? 0}, Classes: {model.Classes?.Count ?? 0}, LayoutTabs: {model.LayoutTabs?.Count ?? 0}). ", fullDate: true);

            // An empty model returns a result that holds only the starting log line.
            if (model.IsEmpty)
            {
                return result;
            }
            try
            {
                var batchIndex = 0;
                // The cap counts every row sent, including retries; for example 100 rows with
                // BatchSize 50, where one batch fails once, consume 150 of the 4000.
                const int maxHandledRequest = 4000;
                var handledRequests = 0;

                var orderedData = new Queue<TranslatorRow>(150);
                foreach (var item in ToTranslatorRows(model))
                {
                    orderedData.Enqueue(item);
                }

                var objectsToHandle = new List<TranslatorRow>(100);
                // Runs until the queue drains or the cap is reached; rows returned by HandleCore
                // go to the back of the queue, so they are retried after the rows not yet tried.
                while (orderedData.Count > 0 && handledRequests < maxHandledRequest)
                {
                    while (orderedData.Count > 0 && objectsToHandle.Count < Options.BatchSize)
                    {
                        var item = orderedData.Dequeue();
                        objectsToHandle.Add(item);
                    }
                    if (objectsToHandle.Count > 0)
                    {
                        // Counted before the call, so a batch that fails still uses up its share
                        // of the cap.
                        handledRequests += objectsToHandle.Count;
                        var nextBatch = await HandleCore(result, objectsToHandle, ++batchIndex, cancellationToken).ConfigureAwait(false);
                        objectsToHandle.Clear();
                        nextBatch.ForEach(orderedData.Enqueue);
                    }
                }
                // Rows left over here mean the cap stopped the loop; the exception is caught below
                // and turned into an entry in result.Errors.
                if (orderedData.Count > 0)
                {
                    throw new InvalidOperationException($"Request count limit exceed! Current object limit is 4000!");
                }
            }
            catch (Exception ex)
            {
                WriteLog(result, $"Error in TranslateAsync: {ex}", LogLevel.Error, fullDate: true);
                result.Errors.Add("Translation process failed: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the rows that still need translation: an empty list when every row came back,
        /// the unanswered subset otherwise, or the whole input list when any step throws, so the
        /// caller can queue them again.
        /// </summary>
        private async Task<List<TranslatorRow>> HandleCore(XafTranslationResult result, List<TranslatorRow> list, int batchIndex, CancellationToken cancellationToken = default)
        {
            if (list.Count == 0)
            {
                return new List<TranslatorRow>();
            }
            try
            {
                var stopWatch = Stopwatch.StartNew();
                // Keys are renumbered 1..n for every batch, so the model only ever sees short ids
                // and the reply is matched back by them; a retried row gets a new key in its next
                // batch.
                var index = 0;
                foreach (var item in list)
                {
                    index++;
                    item.Key = index.ToString();
                }
                // Sequential keys are unique, so ToDictionary cannot hit a duplicate key here.
                var allObjects = list.ToDictionary(x => x.Key.ToString());
                WriteLog(result, $"{Environment.NewLine}Processing batch {batchIndex} ...", LogLevel.Information, fullDate: false);
                foreach (var item in await ProcessBatchAsync(result, list, cancellationToken).ConfigureAwait(false))
                {
                    // Remove ignores keys that the reply invented, and whatever is still in the
                    // dictionary afterwards is the untranslated remainder.
                    if (allObjects.Remove(item.Key, out var translatedRow))
                    {
                        // Stored under InMemoryKey, which ties the translation back to the model
                        // node; a later batch writing the same key overwrites it.
                        result.Translations[translatedRow.InMemoryKey] = item.Value;
                    }
                }
                var notTranslatedCount = allObjects.Count;
                var translatedCount = list.Count - notTranslatedCount;
                WriteLog(result, $"Batch {batchIndex} processed with {translatedCount}/{list.Count} records translated ({stopWatch.Elapsed.ToTimeSpanExpression(hoursPerDay: 24)})", LogLevel.Information, fullDate: false);
                if (notTranslatedCount == 0)
                {
                    return new List<TranslatorRow>();
                }
                return allObjects.Values.ToList();
            }
            catch (Exception ex)
            {
                // Logged at Information level, so a retried batch does not raise result.LogLevel
                // to Error.
                WriteLog(result, $"Error processing batch {batchIndex} (this batch will be processed again): {ex}", LogLevel.Information, fullDate: false);
                return list;
            }
        }

        /// <summary>
        /// Returns the text after the last occurrence of c, e.g. "My.App.Customer" with '.' gives
        /// "Customer". The value comes back unchanged when c is absent, when c is the last
        /// character ("A." stays "A."), or when value is null, because the nullable index then
        /// fails the comparison.
        /// </summary>
        private string SplitByLastCharacter(string value, char c)
        {
            var index = value?.LastIndexOf(c);
            if (index >= 0 && index + 1 < value.Length)
            {
                return value[(index.Value + 1)..];
            }
            return value;
        }

        /// <summary>
        /// Lazy iterator in a fixed order: navigation items, actions, then each enum followed by
        /// its members, then each class followed by its members. Members carry their parent's short
        /// name as Owner, while navigation items and actions use the short name of their target
        /// class.
        /// </summary>
        private IEnumerable<TranslatorRow> ToTranslatorRows(LocalizationModelAspect model)
        {
            if (model.NavigationItems != null)
                foreach (var item in model.NavigationItems)
                    yield return new TranslatorRow { Name = item.Name, Type = TranslatorRowType.Navigation, Caption = item.DefaultCaption, Owner = SplitByLastCharacter(item.TargetClassType, '.'), InMemoryKey = item.GetKey() };
            if (model.XafActions != null)
                foreach (var item in model.XafActions)
                    yield return new TranslatorRow { Name = item.Name, Type = TranslatorRowType.XafAction, Caption = item.DefaultCaption, Owner = SplitByLastCharacter(item.TargetClassType, '.'), InMemoryKey = item.GetKey() };
            if (model.Enums != null)
                foreach (var enumItem in model.Enums)
                {
                    var enumName = SplitByLastCharacter(enumItem.Name, '.');
                    yield return new TranslatorRow { Name = enumName, Type = TranslatorRowType.Enum, Caption = enumItem.DefaultCaption, InMemoryKey = enumItem.GetKey() };
                    foreach (var member in enumItem.Members)
                        yield return new TranslatorRow { Name = SplitByLastCharacter(member.Name, '.'), Type = TranslatorRowType.EnumMember, Caption = member.DefaultCaption, Owner = enumName, InMemoryKey = member.GetKey() };
                }
            if (model.Classes != null)
                foreach (var classItem in model.Classes)
                {
                    var className = SplitByLastCharacter(classItem.Name, '.');
                    yield return new TranslatorRow { Name = className, Type = TranslatorRowType.Class, Caption = classItem.DefaultCaption, InMemoryKey = classItem.GetKey() };
                    foreach (var member in classItem.Members)
                        yield return new TranslatorRow { Name = SplitByLastCharacter(member.Name, '.'), Type = TranslatorRowType.EnumMember, Caption = member.DefaultCaption, Owner = className, InMemoryKey = member.GetKey() };
                }
        }

        private class TranslationBatch
        {
            public JsonObject JsonObject { get; set; } = null!;
            public int Size { get; set; }
        }

        /// <summary>
        /// Each batch uses its own thread: the instructions go in as the first user message and the
        /// serialized rows as the second, then a run is started with Options.AssistantId. Any
        /// failure throws to HandleCore, which queues the whole batch again.
        /// </summary>
        private async Task<Dictionary<string, string>> ProcessBatchAsync(XafTranslationResult result, List<TranslatorRow> list, CancellationToken cancellationToken = default)
        {
            WriteLog(result, "Creating thread...", LogLevel.Information);
            var threadId = await CreateThreadAsync(cancellationToken).ConfigureAwait(false);

            WriteLog(result, "Sending message to thread...", LogLevel.Information);
            await SendMessageToThreadAsync(threadId, Options.Instructions, cancellationToken).ConfigureAwait(false);

            // Rows are serialized with default System.Text.Json options, so the property names
            // appear as declared; the Key set by HandleCore is the id the reply has to echo back
            // in its "key" field.
            var jsonArrayString = JsonSerializer.Serialize(list);
            await SendMessageToThreadAsync(threadId, jsonArrayString, cancellationToken).ConfigureAwait(false);

            var runId = await CreateRunAsync(threadId, cancellationToken).ConfigureAwait(false);

            WriteLog(result, "Waiting for run completion...", LogLevel.Information);
            var runStatus = await WaitForRunCompletionAsync(threadId, runId, cancellationToken).ConfigureAwait(false);
            // A "failed" or "expired" run ends here as an exception, so the batch is retried
            // rather than read.
            if (runStatus != "completed")
            {
                throw new InvalidOperationException("Translation run failed with status: " + runStatus);
            }

            WriteLog(result, "Getting messages from thread...", LogLevel.Information);
            var response = await GetMessagesFromThreadAsync(threadId, cancellationToken).ConfigureAwait(false);
            var parseResult = ParseTranslationResponse(response);
            // The thread is deleted only after the reply has been read and parsed.
            await DeleteThreadAsync(threadId, cancellationToken).ConfigureAwait(false);
            return parseResult;
        }

        /// <summary>
        /// Posts an empty JSON object to create a thread and returns the id from the response body;
        /// a non-success status throws with the response text included.
        /// </summary>
        private async Task<string> CreateThreadAsync(CancellationToken cancellationToken = default)
        {
            var url = "https://api.openai.com/v1/threads";
            using var content = new StringContent("{}", Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync(url, content, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                var error = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                throw new InvalidOperationException($"Failed to create thread. Status: {response.StatusCode}, Error: {error}");
            }
            var responseContent = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            var dataResult = JsonSerializer.Deserialize<JsonElement>(responseContent);
            return dataResult.GetProperty("id").GetString();
        }

        private async Task DeleteThreadAsync(string threadId, CancellationToken cancellationToken = default)
        {
            var url = $"https://api.openai.com/v1/threads/{threadId}";
            var response = await _httpClient.DeleteAsync(url, cancellationToken).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                var error = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                throw new InvalidOperationException($"Failed to delete thread. Status: {response.StatusCode}, Error: {error}");
            }
        }

        /// <summary>
        /// Returns the raw response body; ProcessBatchAsync does not use it.
        /// </summary>
        private async Task<string> SendMessageToThreadAsync(string threadId, string message, CancellationToken cancellationToken = default)
        {
            var url = $"https://api.openai.com/v1/threads/{threadId}/messages";
            var payload = JsonSerializer.Serialize(new
            {
                role = "user",
                content = message
            });
            using var content = new StringContent(payload, Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync(url, content, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                var error = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                throw new InvalidOperationException($"Failed to send message. Status: {response.StatusCode}, Error: {error}");
            }
            return await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// tool_choice "none" keeps the run from calling tools, so the model answers only with
        /// text.
        /// </summary>
        private async Task<string> CreateRunAsync(string threadId, CancellationToken cancellationToken = default)
        {
            var url = $"https://api.openai.com/v1/threads/{threadId}/runs";
            var payload = JsonSerializer.Serialize(new
            {
                assistant_id = Options.AssistantId,
                additional_message = "instrukce jsou na zacatku konverzace",
                tool_choice = "none"
            });
            using var content = new StringContent(payload, Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync(url, content, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                var error = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                throw new InvalidOperationException($"Failed to create run. Status: {response.StatusCode}, Error: {error}");
            }
            var responseContent = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            var dataResult = JsonSerializer.Deserialize<JsonElement>(responseContent);
            return dataResult.GetProperty("id").GetString();
        }

        /// <summary>
        /// Polls the run every 2 seconds. It breaks on "completed", "failed" or "expired" and keeps
        /// waiting on any other status.
        /// </summary>
        private async Task<string> WaitForRunCompletionAsync(string threadId, string runId, CancellationToken cancellationToken = default)
        {
            var url = $"https://api.openai.com/v1/threads/{threadId}/runs/{runId}";
            var status = "";
            var maxAttempts = 120; // Max 120 * 2seconds
            var attempt = 0;
            Exception? innerException = null;
            // A failed poll (HTTP error or unexpected JSON) counts as an attempt, and the last
            // such exception becomes the inner exception of the timeout. Once the token is
            // cancelled, Task.Delay throws, so cancellation surfaces as an exception rather than a
            // status.
            while (attempt < maxAttempts && !cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var response = await _httpClient.GetAsync(url, cancellationToken).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        var error = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                        throw new InvalidOperationException($"Failed to check run status. Status: {response.StatusCode}, Error: {error}");
                    }
                    var responseContent = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                    var dataResult = JsonSerializer.Deserialize<JsonElement>(responseContent);
                    status = dataResult.GetProperty("status").GetString();
                    // unknown status mark: queued, in_progress, cancelling, ...
                    if (status == "completed" || status == "failed" || status == "expired")
                    {
                        break;
                    }
                    // Only non-terminal statuses count here; a break leaves attempt below
                    // maxAttempts, which keeps the timeout check below from firing.
                    attempt++;
                }
                catch (Exception ex)
                {
                    attempt++;
                    innerException = ex;
                }
                await Task.Delay(TimeSpan.FromMilliseconds(2000), cancellationToken).ConfigureAwait(false);
            }
            // Reached only after 120 polls without a terminal status, roughly four minutes plus
            // request time.
            if (attempt >= maxAttempts)
            {
                throw new InvalidOperationException("Timeout waiting for run completion.", innerException);
            }
            return status;
        }

        /// <summary>
        /// Returns the text of the first assistant message in the order the list endpoint delivers,
        /// reading only the first content part's text value. A reply whose first part has no "text"
        /// property throws from GetProperty, and a thread with no assistant message throws below.
        /// </summary>
        private async Task<string> GetMessagesFromThreadAsync(string threadId, CancellationToken cancellationToken = default)
        {
            var url = $"https://api.openai.com/v1/threads/{threadId}/messages";
            var response = await _httpClient.GetAsync(url, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                var error = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                throw new InvalidOperationException($"Failed to get messages. Status: {response.StatusCode}, Error: {error}");
            }
            var responseContent = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            var dataResult = JsonSerializer.Deserialize<JsonElement>(responseContent);
            var dataArray = dataResult.GetProperty("data");
            foreach (var messageElement in dataArray.EnumerateArray())
            {
                var role = messageElement.GetProperty("role");
                if (role.GetString() == "assistant")
                {
                    var assistantResponse = messageElement.GetProperty("content")
                            .EnumerateArray().First()
                            .GetProperty("text")
                            .GetProperty("value");
                    return assistantResponse.GetString();
                }
            }
            throw new InvalidOperationException("No assistant response found.");
        }

        /// <summary>
        /// Expects the reply to be a bare JSON array of objects with "key" and "translation"; array
        /// items that are not objects are skipped and a repeated key keeps its last value. Reply
        /// text that is not valid JSON makes Parse throw, which retries the batch.
        /// </summary>
        private Dictionary<string, string> ParseTranslationResponse(string response)
        {
            // Parsuje JSON response od OpenAI
            if (JsonNode.Parse(response) is JsonArray array)
            {
                var result = new Dictionary<string, string>(array.Count);
                for (var i = 0; i < array.Count; i++)
                {
                    if (array[i] is JsonObject jsonObject)
                    {
                        var key = jsonObject.GetStringOrDefault("key", null!);
                        var translation = jsonObject.GetStringOrDefault("translation", null!);
                        result[key] = translation;
                    }
                }
                return result;
            }
            // A valid JSON reply whose root is not an array yields no translations, so HandleCore
            // queues the whole batch again.
            return new Dictionary<string, string>();
        }
        /// <summary>
        /// Raises result.LogLevel to the most severe level seen so far and appends one line per
        /// call. The level name is printed only above Information, and fullDate switches between
        /// the general date-time format and time of day with milliseconds.
        /// </summary>
        private void WriteLog(XafTranslationResult result, string text, LogLevel level = LogLevel.Information, bool fullDate = false)
        {
            if (level > result.LogLevel)
            {
                result.LogLevel = level;
            }
            var now = DateTimeProvider.Now;
            var logLevel = level > LogLevel.Information ? level.ToString() : string.Empty;
            var dateText = fullDate ? $"{now:G}" : $"{now:HH:mm:ss.fff}";
            result.LogBuilder.AppendLine($"[{dateText}] {logLevel} - {text}");
        }
    }
}
