/*
 * Stand-in for the maker's Telbeto.System.Types library: builds successful and failed responses.
 */
namespace Telbeto.System.Types
{
    public static class Response
    {
        public static ResponseBase Success() => new ResponseBase();

        public static ResponseBase Fail(string message) => Fail<ResponseBase>(message);

        public static T Fail<T>(string message) where T : ResponseBase, new() => new T { IsSuccess = false, Message = message };
    }
}
