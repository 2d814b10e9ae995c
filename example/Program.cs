/*
 * A caller of the client: registers it against the messaging service at the first argument, with
 * the console bus, and runs every job once, printing each result.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Telbeto.Event;
using Telbeto.Event.Abstraction;
using Telbeto.Postman.Abstraction;
using Telbeto.Postman.Client.Abstraction;
using Telbeto.Postman.Client.Abstraction.Model;
using Telbeto.Postman.Client.Abstraction.Model.Content;
using Telbeto.System.Types;

// With no argument, the client targets a service on the loopback address at port 5080.
var endpoint = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
var services = new ServiceCollection().AddLogging(b => b.AddConsole());
// The tests show queued requests arriving on whatever ITelbetoBus is registered. ConsoleTelbetoBus
// prints them instead of passing them to a broker.
services.AddSingleton<ITelbetoBus, ConsoleTelbetoBus>();
// The tests show the access token sent as "Bearer {token}" and the product key sent as the
// X-Product header on every HTTP call.
services.AddPostmanClient((sp, c) =>
{
    c.Endpoint = endpoint;
    c.AccessToken = "example-token";
    c.ProductKey = "example-product";
});

await using var provider = services.BuildServiceProvider();
using var scope = provider.CreateScope();
var templates = scope.ServiceProvider.GetRequiredService<IPostmanTemplateHttpClient>();
var client = scope.ServiceProvider.GetRequiredService<IPostmanHttpClient>();
// Failed calls come back with IsSuccess false and a Message instead of throwing, so each job
// prints whichever result it got.
void Print(string job, ResponseBase r) => Console.WriteLine($"{job}: IsSuccess={r.IsSuccess} {r.Message}");

// Saving first lets the read below find the Welcome template for example-product. The {name} and
// {code} placeholders are stored as written and are only filled when a predefined message is sent.
Print("SaveContentAsync", await templates.SaveContentAsync(new ContentTemplateSaveModel
{
    Product = "example-product",
    Type = TemplateType.Welcome,
    Subject = "Welcome, {name}",
    Content = "Hello {name}, your code is {code}."
}));
// The read is keyed on the configured product key, so the template must have been saved under the
// same product, here example-product.
var read = await templates.GetContentAsync(TemplateType.Welcome);
Print("GetContentAsync", read);
// Content is null when the read failed, which is why both accesses are null-conditional.
Console.WriteLine($"  content read: [{read.Content?.Subject}] {read.Content?.Content}");

var sms = new SmsContentRequest { Recipients = ["+15550100"], Content = "Your code is 1234." };
var email = new EmailContentRequest
{
    Recipients = ["ann@example.com"],
    Cc = ["bob@example.com"],
    Bcc = ["audit@example.com"],
    Subject = "Your invoice",
    Content = "<p>Attached.</p>",
    IsBodyHtml = true,
    Attachments = new() { ["invoice.txt"] = "Total: 10"u8.ToArray() }
};
var push = new PushNotificationContentRequest { Recipients = ["device-1"], Subject = "Ping", Content = "You have a new message." };
// This request names a stored template instead of carrying text. The service behind this example
// would look up Welcome for example-product, then replace {name} with Ann and {code} with 4321,
// giving "Welcome, Ann".
var predefined = new PredefinedContentRequest
{
    Recipients = ["ann@example.com"],
    ContentProviderType = ContentProviderType.Email,
    Language = "en",
    TemplateType = TemplateType.Welcome,
    ValueAsJson = "{\"name\":\"Ann\",\"code\":\"4321\"}"
};
// Each send posts to the service at once and waits for its reply.
Print("SendSmsAsync", await client.SendSmsAsync(sms));
Print("SendEmailAsync", await client.SendEmailAsync(email));
Print("SendPushNotificationAsync", await client.SendPushNotificationAsync(push));
Print("SendPredefinedContentAsync", await client.SendPredefinedContentAsync(predefined));

// Queuing publishes to the bus instead of calling HTTP and returns no result, so each line only
// reports that the call finished.
foreach (ContentRequestBase request in new ContentRequestBase[] { sms, email, push, predefined })
{
    await client.AddQueueAsync(request);
    Console.WriteLine($"AddQueueAsync: {request.GetType().Name} queued");
}

// As the factory test shows, the ApiKey given here becomes the queued event's access token and
// ProductKey its product key.
var other = scope.ServiceProvider.GetRequiredService<IPostmanHttpClientFactory>()
    .CreatePostmanHttpClient(new PostmanConfiguration { ApiKey = "other-api-key", ProductKey = "other-product" });
await other.AddQueueAsync(sms);
Console.WriteLine("Factory client AddQueueAsync: SmsContentRequest queued");
