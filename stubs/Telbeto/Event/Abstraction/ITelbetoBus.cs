/*
 * Stand-in for the maker's Telbeto.Event.Abstraction library: the message bus that events are
 * published to. The caller registers its implementation.
 */
using System.Threading.Tasks;

namespace Telbeto.Event.Abstraction
{
    public interface ITelbetoBus
    {
        Task PublishAsync<T>(T message);
    }
}
