/*
 * Stand-in for the message broker: writes each published event's type name and its JSON to the
 * console.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Telbeto.Event.Abstraction;

namespace Telbeto.Event
{
    public class ConsoleTelbetoBus : ITelbetoBus
    {
        public Task PublishAsync<T>(T message)
        {
            Console.WriteLine($"bus: {message.GetType().Name} {JsonSerializer.Serialize<object>(message)}");
            return Task.CompletedTask;
        }
    }
}
