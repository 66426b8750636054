/*
 * Signs each outgoing HTTP request with HMAC-SHA512 in the Authorization header, then passes it
 * down the handler chain. The signed string joins, with "+", the method, the lower-cased
 * URL-encoded absolute URI, Unix seconds, a random nonce and a Base64 MD5 of the body, which is
 * empty when there is no content. The header carries signature, nonce and timestamp so the
 * receiver can rebuild the same string with its own copy of the key.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Text;
using System.Net.Http.Headers;

namespace Fed.Services
{
    public class CustomDelegatingHandler : DelegatingHandler
    {
        /// <summary>
        /// The key shared with the lock service; it never travels with a request.
        /// </summary>
        private static readonly string apiKey = Environment.GetEnvironmentVariable("JALMEVIO_API_KEY");

        protected async override
         Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
         CancellationToken cancellationToken)
        {
            string base64HashedPayload = string.Empty;
            string requestUri = HttpUtility.UrlEncode(request.RequestUri.AbsoluteUri.ToLower());
            string requestHttpMethod = request.Method.Method;
            DateTime epochStart = new DateTime(1970, 01, 01, 0, 0, 0, 0, DateTimeKind.Utc);
            string requestTimeStamp = Convert.ToUInt64((DateTime.UtcNow - epochStart).TotalSeconds).ToString();
            string nonce = Guid.NewGuid().ToString("N");
            if (request.Content != null)
            {
                byte[] content = await request.Content.ReadAsByteArrayAsync();
                MD5 md5 = MD5.Create();
                byte[] hash = md5.ComputeHash(content);
                base64HashedPayload = Convert.ToBase64String(hash);
            }
            //Creating the raw signature string
            string signatureRawData = String.Format("{0}+{1}+{2}+{3}+{4}", requestHttpMethod, requestUri, requestTimeStamp, nonce, base64HashedPayload);
            // If the environment variable is unset, apiKey is null and GetBytes throws before
            // anything is sent.
            byte[] secretKeyBytes = System.Text.Encoding.ASCII.GetBytes(apiKey);
            var signature = Encoding.UTF8.GetBytes(signatureRawData);
            using (var hmac = new HMACSHA512(secretKeyBytes))
            {
                var signatureBytes = hmac.ComputeHash(signature);
                var requestSignatureBase64String = Convert.ToBase64String(signatureBytes);
                // Header value is "signature:nonce:timestamp". Base64 and the "N" GUID format
                // contain no colons, so the value splits cleanly on ":".
                request.Headers.Authorization =
                    new AuthenticationHeaderValue("dvl",
                    string.Format("{0}:{1}:{2}", requestSignatureBase64String, nonce, requestTimeStamp));
            }
            return await base.SendAsync(request, cancellationToken);
        }
    }

}
