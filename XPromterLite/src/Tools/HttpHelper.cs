using System.IO;
using System.Net;

namespace XPromterLite.Tools
{
    /// <summary>
    /// What a GET sends: the address, extra headers and the timeout in milliseconds.
    /// </summary>
    public class HttpItem
    {
        public string URL { get; set; }
        public WebHeaderCollection Header { get; set; }
        public int Timeout { get; set; }
    }

    /// <summary>
    /// What came back: the status and the body as text.
    /// </summary>
    public class HttpResult
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Html { get; set; }
    }

    public class HttpHelper
    {
        /// <summary>
        /// Sends a GET with the item's headers and timeout. An error status comes back as a result
        /// with its status and body; no answer at all, or none in time, throws WebException.
        /// </summary>
        public HttpResult GetHtml(HttpItem item)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(item.URL);
            request.Method = "GET";
            request.Timeout = item.Timeout;
            if (item.Header != null)
            {
                request.Headers.Add(item.Header);
            }
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return GetResult(response);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                using (HttpWebResponse response = (HttpWebResponse)e.Response)
                {
                    return GetResult(response);
                }
            }
        }

        private static HttpResult GetResult(HttpWebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return new HttpResult { StatusCode = response.StatusCode, Html = reader.ReadToEnd() };
            }
        }
    }
}
