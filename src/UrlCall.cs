using System.Net;
using System.Text;

namespace MousePlus
{
    class UrlCall
    {
        /// <summary>
        /// A GET request; the response body comes back as UTF-8 text.
        /// </summary>
        public static string Request(string url)
        {
            using (var client = new WebClient() { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }
    }
}
