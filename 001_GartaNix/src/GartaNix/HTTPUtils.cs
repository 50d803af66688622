using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace GartaNix
{
    /// <summary>
    /// HTTP requests run in the background; each answer is handed to its callback from Update, on
    /// the main loop. A request that fails or times out still answers, with isSuccess false.
    /// </summary>
    public static class HTTPUtils
    {
        public class HTTPResponse
        {
            public bool isSuccess;
            public string data = string.Empty;
            public string error = string.Empty;
            /// <summary>
            /// The HTTP status code, or 0 when no answer came.
            /// </summary>
            public int errorCode;
            /// <summary>
            /// The server's time from the answer's Date header, else the local time it arrived.
            /// </summary>
            public DateTime receiveTime;
        }

        private class Request
        {
            public Task<HTTPResponse> Answer;
            public Action<HTTPResponse> Callback;
        }

        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly List<Request> requests = new List<Request>();

        public static void SendHttpGet(string url, Action<HTTPResponse> callback, int timeOutSec)
        {
            Send(new HttpRequestMessage(HttpMethod.Get, url), callback, timeOutSec);
        }

        public static void SendHttpPost(string url, WWWForm form, Action<HTTPResponse> callback, int timeOutSec)
        {
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url);
            message.Content = new ByteArrayContent(form.data);
            message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            Send(message, callback, timeOutSec);
        }

        public static void Update(float dt)
        {
            for (int i = 0; i < requests.Count; i++)
            {
                Request request = requests[i];
                if (request.Answer.IsCompleted)
                {
                    requests.RemoveAt(i--);
                    request.Callback(request.Answer.Result);
                }
            }
        }

        private static void Send(HttpRequestMessage message, Action<HTTPResponse> callback, int timeOutSec)
        {
            requests.Add(new Request { Answer = Fetch(message, timeOutSec), Callback = callback });
        }

        private static async Task<HTTPResponse> Fetch(HttpRequestMessage message, int timeOutSec)
        {
            HTTPResponse response = new HTTPResponse();
            response.receiveTime = DateTime.Now;
            try
            {
                using (CancellationTokenSource timeout = new CancellationTokenSource(TimeSpan.FromSeconds(timeOutSec)))
                using (HttpResponseMessage answer = await client.SendAsync(message, timeout.Token).ConfigureAwait(false))
                {
                    response.data = await answer.Content.ReadAsStringAsync(timeout.Token).ConfigureAwait(false);
                    response.errorCode = (int)answer.StatusCode;
                    response.isSuccess = answer.IsSuccessStatusCode;
                    if (!response.isSuccess)
                    {
                        response.error = answer.ReasonPhrase;
                    }
                    response.receiveTime = answer.Headers.Date.HasValue ? answer.Headers.Date.Value.LocalDateTime : DateTime.Now;
                }
            }
            catch (Exception e)
            {
                // No answer: a refused connection, a bad address or the timeout.
                response.error = e.Message;
            }
            return response;
        }
    }
}
