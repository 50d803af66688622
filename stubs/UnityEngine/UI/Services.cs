// Stand-in for the Unity engine: WWW/WWWForm, Unity Analytics and the AOT callback attribute.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    // Done when constructed: a file path (or file:// URL) is read from disk, an http(s) URL is fetched
    // through HttpClient; a failure sets error.
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient();

        public WWW(string url)
        {
            try
            {
                bytes = url.StartsWith("http://") || url.StartsWith("https://")
                    ? client.GetByteArrayAsync(url).GetAwaiter().GetResult()
                    : File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
            }
            catch (Exception e)
            {
                error = e.Message;
                bytes = new byte[0];
            }
        }

        public bool isDone => true;
        public string error { get; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }

    public class WWWForm
    {
        private readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value));
        }

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        public static void Custom(string customEventName, IDictionary<string, object> eventData) { }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
