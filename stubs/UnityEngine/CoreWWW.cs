// Stand-in for Unity's engine (UnityEngine): WWW and WWWForm (obsolete Unity networking), posting
// synchronously with System.Net.Http. Written from the game's callers.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    // The request completes in the constructor; a coroutine yielding it resumes the next frame.
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public WWW(string url, WWWForm form)
        {
            try
            {
                using (HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(form.m_Fields)).GetAwaiter().GetResult())
                {
                    text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                text = "";
                error = e.Message;
            }
        }

        public string error { get; private set; }
        public string text { get; private set; }
    }
}
