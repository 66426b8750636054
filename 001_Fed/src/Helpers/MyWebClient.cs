/*
 * WebClient whose requests time out after 4000 ms instead of the WebRequest default.
 */
namespace Fed.Helpers
{
    using System.Net;
    
    public class MyWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(System.Uri uri)
        {
            WebRequest webRequest = base.GetWebRequest(uri);
            webRequest.Timeout = 4000;
            return webRequest;
        }
    }
}
