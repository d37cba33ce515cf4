// Stand-in for BestHTTP's SignalR messages: the outcome of one hub call as the transport reports it.

namespace BestHTTP.SignalR.Messages
{
    public sealed class HubCallResult
    {
        public string Method { get; set; }
        public object[] Arguments { get; set; }
        public bool IsSuccess { get; set; }

        /// <summary>What the server returned: an object, a JToken or JSON text.</summary>
        public object ReturnValue { get; set; }

        public string Error { get; set; }

        public static HubCallResult Success(string method, object[] arguments, object returnValue)
        {
            return new HubCallResult { Method = method, Arguments = arguments, IsSuccess = true, ReturnValue = returnValue };
        }

        public static HubCallResult Failure(string method, object[] arguments, string error)
        {
            return new HubCallResult { Method = method, Arguments = arguments, IsSuccess = false, Error = error };
        }
    }
}
