/*
 * Holds an HTTP call's outcome. Only status 200 counts as success, so 201 or 204 give IsSuccess
 * false.
 */
using System.Net;

namespace Fed.Services
{
    internal class RestResult : IRestResult
    {
        public bool IsSuccess => StatusCode == (int)HttpStatusCode.OK;
        public string Message { get; set; }
        public int StatusCode { get; set; }
    }

    internal class RestResult<T> : RestResult, IRestResult<T>
    {
        public T Data { get; set; }
    }
}
