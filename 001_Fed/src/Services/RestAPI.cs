/*
 * Sends GET, POST and PUT requests through one static HttpClient whose handler chain starts with
 * CustomDelegatingHandler. A request object is serialized as UTF-8 JSON, and GET parameters become
 * an escaped query string. SendAsync reads each response body as text and sets only StatusCode
 * before it reads IsSuccess. On success it deserializes the body into Data; otherwise it takes a
 * Message out of the body. Transport errors, cancellation and JSON errors on the success path are
 * not caught here and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Fed.Services
{
    /// <summary>
    /// Sends requests as JSON through the signing handler and wraps each answer in a RestResult.
    /// </summary>
    public class RestAPI
    {
        /// <summary>
        /// Static, so every RestAPI instance shares this client and its handler chain.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new CustomDelegatingHandler { InnerHandler = new HttpClientHandler() });

        public Task<IRestResult<T>> PostAsync<T>(string path, object requestObject, CancellationTokenSource cancellationTokenSource = null)
        {
            return SendAsync<T>(HttpMethod.Post, path, requestObject, cancellationTokenSource);
        }

        public Task<IRestResult<T>> PutAsync<T>(string path, object requestObject, CancellationTokenSource cancellationTokenSource = null)
        {
            return SendAsync<T>(HttpMethod.Put, path, requestObject, cancellationTokenSource);
        }

        public Task<IRestResult<T>> GetAsync<T>(string path, Dictionary<string, string> parameters = null, CancellationTokenSource cancellationTokenSource = null)
        {
            if (parameters != null && parameters.Count > 0)
            {
                // Keys and values are escaped and a null value becomes empty; {"a":"1 2","b":null}
                // appends "?a=1%202&b=".
                path += "?" + string.Join("&", parameters.Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value ?? string.Empty)));
            }

            return SendAsync<T>(HttpMethod.Get, path, null, cancellationTokenSource);
        }

        private async Task<IRestResult<T>> SendAsync<T>(HttpMethod method, string path, object requestObject, CancellationTokenSource cancellationTokenSource)
        {
            // Without a source the call cannot be cancelled.
            var cancellationToken = cancellationTokenSource?.Token ?? CancellationToken.None;
            using (var request = new HttpRequestMessage(method, path))
            {
                if (requestObject != null)
                {
                    // Only POST and PUT carry a body, because GET passes null here.
                    request.Content = new StringContent(JsonConvert.SerializeObject(requestObject), Encoding.UTF8, "application/json");
                }

                using (var response = await client.SendAsync(request, cancellationToken))
                {
                    // The body is read before the branch so both the data and the error path can
                    // use it.
                    var body = await response.Content.ReadAsStringAsync();
                    var result = new RestResult<T> { StatusCode = (int)response.StatusCode };
                    if (result.IsSuccess)
                    {
                        // Only the error branch below catches JsonException, so a malformed
                        // success body throws out of this method.
                        result.Data = JsonConvert.DeserializeObject<T>(body);
                    }
                    else
                    {
                        // Error bodies are {"Message": "..."}; anything else is passed on as it is.
                        try
                        {
                            // {"Message":"Locked"} gives "Locked"; {"Error":"x"} gives the whole
                            // body; a JSON array or plain text makes JObject.Parse throw a
                            // JsonException, handled below.
                            result.Message = JObject.Parse(body).Value<string>("Message") ?? body;
                        }
                        catch (JsonException)
                        {
                            result.Message = body;
                        }
                    }

                    return result;
                }
            }
        }
    }
}
