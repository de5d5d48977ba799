namespace Game.Stat
{
    /// <summary>
    /// A stat service the events go to. Subclasses build the request body and post it with
    /// sendEvent(url, body); the answer is only logged.
    /// </summary>
    public abstract class StatBackend
    {
        private readonly IAsyncHttpClient _httpClient;
        private readonly ILog _log;
        private readonly Stat.StatBackendType _type;

        protected StatBackend(IAsyncHttpClient httpClient, ILog log, Stat.StatBackendType type)
        {
            _httpClient = httpClient;
            _log = log;
            _type = type;
        }

        public void sendEvent(StatEvent statEvent)
        {
            _sendEvent(statEvent);
        }

        protected abstract void _sendEvent(StatEvent statEvent);

        protected void sendEvent(string url, string body)
        {
            var request = new AsyncHttpRequest(AsyncHttpRequest.Method.POST, url);
            request.body = body;
            request.callback = (sent, code, answer) =>
            {
                if (code < 200 || code > 299)
                    _log.LogErrorFormat(_type.ToString(), "Event not sent ({0}): {1}", code, answer);
            };
            _httpClient.sendAsync(request);
        }
    }
}
