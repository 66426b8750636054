/*
 * Contracts for an HTTP answer: its status code, a message, and typed data in the generic form.
 */
namespace Fed.Services
{
    public interface IRestResult
    {
        bool IsSuccess { get; }
        string Message { get; set; }
        int StatusCode { get; set; }
    }

    public interface IRestResult<T> : IRestResult
    {
        T Data { get; set; }
    }
}
