// Stand-in for the backend's request results (the backend is not here): whether a request succeeded, and its error when it did not.
namespace LansaLix
{
    public enum TransactionErrorCode
    {
        None,
        DATA_NOT_FOUND,
    }

    public sealed partial class RequestError
    {
        public TransactionErrorCode ErrorKey { get; }
        public string Message { get; }

        public RequestError(TransactionErrorCode errorKey, string message)
        {
            ErrorKey = errorKey;
            Message = message;
        }

        public override string ToString() => $"{ErrorKey}: {Message}";
    }

    public sealed partial class RequestResult
    {
        public bool Success { get; }
        public RequestError Error { get; }

        private RequestResult(bool success, RequestError error)
        {
            Success = success;
            Error = error;
        }

        public static RequestResult Ok() => new RequestResult(true, null);

        public static RequestResult Failed(TransactionErrorCode errorKey, string message) => new RequestResult(false, new RequestError(errorKey, message));
    }
}
