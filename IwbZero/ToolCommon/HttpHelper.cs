/*
 * Synchronous HTTP POST helper built on one HttpClient that all calls share, returning the
 * response body as text.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace IwbZero.ToolCommon
{
    public static class HttpHelper
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// 发送 POST 请求并返回响应内容（非成功状态码也返回内容，ABP 的错误响应里带 "success":false）。
        /// contentType 为空时按 application/json 发送。
        /// </summary>
        public static string RequestPost(string url, string data, Dictionary<string, string> headers = null, string contentType = "")
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                // A null body is sent as an empty string, UTF-8 encoded.
                request.Content = new StringContent(data ?? "", Encoding.UTF8,
                    string.IsNullOrEmpty(contentType) ? "application/json" : contentType);
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        // Headers go on the request, not on its content, so a content header such
                        // as Content-Type is not added here; set it through contentType.
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var response = Client.Send(request))
                using (var reader = new StreamReader(response.Content.ReadAsStream(), Encoding.UTF8))
                {
                    // The body is read as UTF-8 whatever charset the response declares.
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
