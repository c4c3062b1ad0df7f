// Stand-in for the client's HTTP layer (no backend here): the requests it sends by destination; Default goes to the backend.
namespace LansaLix
{
    public sealed class ClientHttpRequests
    {
        public IHttpRequest Default { get; }

        public ClientHttpRequests(IHttpRequest defaultRequest)
        {
            Default = defaultRequest;
        }
    }
}
