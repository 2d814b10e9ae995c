/*
 * Stand-in for the maker's Telbeto.System.Types library: the outcome of a call. A new response
 * reads as success until it is failed.
 */
namespace Telbeto.System.Types
{
    public class ResponseBase
    {
        public bool IsSuccess { get; set; } = true;

        public string Message { get; set; }
    }
}
