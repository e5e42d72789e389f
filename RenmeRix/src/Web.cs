/*
 * Web.String: the text body of an HTTP GET.
 */
using System.Net;
using System.Text;

namespace RenmeRix.Web
{
    public static class String
    {
        /// <summary>The body of the URL as UTF-8 text; throws when the request fails.</summary>
        public static string GetString(string url)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return client.DownloadString(url);
        }
    }
}
