// Stand-in for the HTTP request library (namespace HTTP): posts for real with System.Net.Http and calls back on the main thread.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
    public class Response
    {
        public string Text;
    }

    public class Request
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string method, uri;
        readonly byte[] bytes;
        public Response response;

        public Request(string method, string uri, byte[] bytes) { this.method = method; this.uri = uri; this.bytes = bytes; }

        public void Send(Action<Request> callback)
        {
            var message = new HttpRequestMessage(new HttpMethod(method), uri);
            if (bytes != null)
            {
                message.Content = new ByteArrayContent(bytes);
                message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }
            var task = Task.Run(async () =>
            {
                using (var answer = await client.SendAsync(message))
                    return new Response { Text = await answer.Content.ReadAsStringAsync() };
            });
            Engine.After(task, () =>
            {
                // A failed request still calls back, with no response.
                if (task.IsCompletedSuccessfully) response = task.Result;
                else Debug.LogWarning("[http] " + method + " " + uri + " failed: " + (task.Exception?.GetBaseException().Message ?? "no answer"));
                callback?.Invoke(this);
            });
        }
    }
}
