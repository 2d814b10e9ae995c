/*
 * Runs each job of the client through its own registration, with a recording HTTP handler on the
 * named client and a recording bus in place of the service and the broker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Telbeto.Event.Abstraction;
using Telbeto.Event.Postman;
using Telbeto.Postman.Abstraction;
using Telbeto.Postman.Client.Abstraction;
using Telbeto.Postman.Client.Abstraction.Model;
using Telbeto.Postman.Client.Abstraction.Model.Content;
using Telbeto.System.Types;
using Xunit;

namespace Telbeto.Postman.Client.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the recorded requests, events, status and reply
    /// always start fresh. RecordingHandler reads the status and reply fields as each request
    /// arrives, which is how a test switches to failure part-way through.
    /// </summary>
    public class PostmanClientTests
    {
        /// <summary>
        /// Holds each request that reached the handler, with its body read as text, or null when it
        /// had no body.
        /// </summary>
        private readonly List<(HttpRequestMessage Request, string Body)> _requests = new();
        private readonly RecordingBus _bus = new();
        /// <summary>
        /// Gives the status and body that every request is answered with. Changing them affects
        /// only the calls made after the change.
        /// </summary>
        private HttpStatusCode _status = HttpStatusCode.OK;
        private string _reply = "";

        /// <summary>
        /// These request fixtures are static and shared by all tests, so no test may change them.
        /// </summary>
        private static readonly SmsContentRequest Sms = new() { Recipients = new() { "+100" }, Content = "hi", TenantId = "t1", Attributes = new() { ["a"] = "b" } };
        private static readonly EmailContentRequest Email = new() { Recipients = new() { "a@x" }, Cc = new() { "c@x" }, Subject = "S", Content = "C", IsBodyHtml = true, Attachments = new() { ["a.txt"] = new byte[] { 1, 2 } } };
        private static readonly PushNotificationContentRequest Push = new() { Recipients = new() { "dev1" }, Subject = "S", Content = "C" };
        /// <summary>
        /// Email and PasswordReset are the second and third members of their enums, which is why
        /// the queued event expects 1 and 2.
        /// </summary>
        private static readonly PredefinedContentRequest Predefined = new() { Recipients = new() { "a@x" }, ValueAsJson = "{\"name\":\"Ann\"}", ContentProviderType = ContentProviderType.Email, Language = "en", TemplateType = TemplateType.PasswordReset };

        /// <summary>
        /// Registers the client the way a caller does, then sets the primary handler of the client
        /// named Postman to RecordingHandler. Requests still pass through the registered delegating
        /// handlers, so their headers can be checked, but they never reach the network.
        /// </summary>
        private IServiceProvider Build(string endpoint = "http://postman.test", string token = "tok")
        {
            var services = new ServiceCollection();
            // The bus is the test's recorder, so every queued event lands in _bus.Events.
            services.AddSingleton<ITelbetoBus>(_bus);
            services.AddPostmanClient((sp, c) =>
            {
                c.Endpoint = endpoint;
                c.AccessToken = token;
                c.ProductKey = "prod";
            });
            services.AddHttpClient("Postman").ConfigurePrimaryHttpMessageHandler(() => new RecordingHandler(this));
            return services.BuildServiceProvider().CreateScope().ServiceProvider;
        }

        /// <summary>
        /// Maps a route segment to the matching send call. Any other segment, here
        /// predefinedContent, sends the predefined request.
        /// </summary>
        private static Task<ResponseBase> Send(IPostmanHttpClient client, string path) => path switch
        {
            "sms" => client.SendSmsAsync(Sms),
            "email" => client.SendEmailAsync(Email),
            "pushNotification" => client.SendPushNotificationAsync(Push),
            _ => client.SendPredefinedContentAsync(Predefined)
        };

        /// <summary>
        /// Each case pairs the route segment with a fragment expected in the body. Enums are
        /// written as camel-case strings, and the attachment bytes 1 and 2 are written as base64
        /// "AQI=".
        /// </summary>
        [Theory]
        [InlineData("sms", "\"content\":\"hi\"")]
        [InlineData("email", "\"attachments\":{\"a.txt\":\"AQI=\"}")]
        [InlineData("pushNotification", "\"subject\":\"S\"")]
        [InlineData("predefinedContent", "\"contentProviderType\":\"email\"")]
        public async Task Send_posts_json_with_headers_and_fails_without_throwing(string path, string fragment)
        {
            var client = Build().GetRequiredService<IPostmanHttpClient>();

            // On the first pass the handler answers 200 with an empty body, and that must count as
            // success.
            Assert.True((await Send(client, path)).IsSuccess);
            var (request, body) = Assert.Single(_requests);
            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Equal("http://postman.test/api/send/" + path, request.RequestUri.ToString());
            Assert.Equal("Bearer tok", request.Headers.Authorization.ToString());
            Assert.Equal("prod", request.Headers.GetValues("X-Product").Single());
            Assert.NotEmpty(request.Headers.GetValues("X-Correlation-Id").Single());
            Assert.Contains(fragment, body);
            // Properties that are null are left out of the body, for example the SMS request's
            // unset ValueAsJson.
            Assert.DoesNotContain("null", body);
            if (path == "predefinedContent")
                Assert.Contains("\"templateType\":\"passwordReset\"", body);

            _status = HttpStatusCode.InternalServerError;
            var failed = await Send(client, path);
            Assert.False(failed.IsSuccess);
            // The expected prefix is built from the route: "predefinedContent" becomes "predefined
            // ", while "sms" and "pushNotification" stay as they are, so an SMS failure must start
            // with "Error in send sms".
            Assert.StartsWith("Error in send " + path.Replace("Content", " "), failed.Message);

            // A null endpoint must also give a failed response, not an exception.
            Assert.False((await Send(Build(endpoint: null).GetRequiredService<IPostmanHttpClient>(), path)).IsSuccess);
        }

        [Fact]
        public async Task AddQueue_publishes_each_request_as_its_event()
        {
            var client = Build().GetRequiredService<IPostmanHttpClient>();

            await client.AddQueueAsync(Sms);
            await client.AddQueueAsync(Email);
            await client.AddQueueAsync(Push);
            await client.AddQueueAsync(Predefined);
            // A predefined request with no ContentProviderType checks that the event's nullable
            // number stays null.
            await client.AddQueueAsync(new PredefinedContentRequest { TemplateType = TemplateType.Welcome });

            // Queuing must not make any HTTP request.
            Assert.Empty(_requests);
            Assert.Collection(_bus.Events,
                e =>
                {
                    var sms = Assert.IsType<SendSmsContentEvent>(e);
                    Assert.Equal(("hi", "t1", "b", "+100", "tok"), (sms.Content, sms.TenantId, sms.Attributes["a"], sms.Recipients.Single(), sms.AccessToken));
                },
                e =>
                {
                    var email = Assert.IsType<SendEmailContentEvent>(e);
                    Assert.Equal(("S", "C", true, "c@x", "tok"), (email.Subject, email.Content, email.IsBodyHtml, email.Cc.Single(), email.AccessToken));
                    Assert.Equal(new byte[] { 1, 2 }, email.Attachments["a.txt"]);
                },
                e =>
                {
                    var push = Assert.IsType<SendPushNotificationContentEvent>(e);
                    Assert.Equal(("S", "C", "dev1", "tok"), (push.Subject, push.Content, push.Recipients.Single(), push.AccessToken));
                },
                e =>
                {
                    var predefined = Assert.IsType<SendPredefinedContentEvent>(e);
                    // The enums arrive as their numbers, and the configured product key is added.
                    // Of the four event types, only the predefined one carries ProductKey.
                    Assert.Equal((1, "en", 2, "{\"name\":\"Ann\"}", "prod", "tok"), (predefined.ContentProviderType, predefined.Language, predefined.TemplateType, predefined.ValueAsJson, predefined.ProductKey, predefined.AccessToken));
                },
                e => Assert.Null(Assert.IsType<SendPredefinedContentEvent>(e).ContentProviderType));
        }

        [Fact]
        public async Task AddQueue_without_access_token_throws_and_publishes_nothing()
        {
            var client = Build(token: null).GetRequiredService<IPostmanHttpClient>();

            // A null token must make AddQueueAsync throw. ThrowsAsync matches the exact type
            // Exception, not a subclass, and the bus must stay empty.
            await Assert.ThrowsAsync<Exception>(() => client.AddQueueAsync(Sms));
            Assert.Empty(_bus.Events);
        }

        [Fact]
        public async Task Factory_client_queues_with_the_given_keys()
        {
            var services = new ServiceCollection();
            services.AddSingleton<ITelbetoBus>(_bus);
            // The named client is registered directly, and AddPostmanClientFactory is used on its
            // own, with no endpoint, token or product key configured.
            services.AddHttpClient("Postman");
            services.AddPostmanClientFactory();
            var factory = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<IPostmanHttpClientFactory>();

            await factory.CreatePostmanHttpClient(new PostmanConfiguration { ApiKey = "key2", ProductKey = "p2" }).AddQueueAsync(Predefined);

            var e = Assert.IsType<SendPredefinedContentEvent>(Assert.Single(_bus.Events));
            // The factory's ApiKey becomes the event's AccessToken, and its ProductKey is copied
            // as given.
            Assert.Equal(("key2", "p2"), (e.AccessToken, e.ProductKey));
        }

        [Fact]
        public async Task GetContent_reads_the_template_and_fails_on_404_or_bad_json()
        {
            var client = Build().GetRequiredService<IPostmanTemplateHttpClient>();
            // The reply uses camel-case property names, as the service's JSON does.
            _reply = "{\"subject\":\"Hi {name}\",\"content\":\"Body\"}";

            var found = await client.GetContentAsync(TemplateType.PasswordReset);

            Assert.True(found.IsSuccess);
            Assert.Equal(("Hi {name}", "Body"), (found.Content.Subject, found.Content.Content));
            Assert.Equal(HttpMethod.Get, _requests[0].Request.Method);
            // The query carries the configured product and the enum name as declared
            // (PasswordReset), unlike the camel-case enum values in JSON bodies.
            Assert.Equal("http://postman.test/api/content?product=prod&type=PasswordReset", _requests[0].Request.RequestUri.ToString());

            // A truncated body must give a failed response rather than a parse exception.
            _reply = "{";
            Assert.False((await client.GetContentAsync(TemplateType.Welcome)).IsSuccess);
            _status = HttpStatusCode.NotFound;
            _reply = "";
            // A 404 with an empty body must give exactly this message.
            Assert.Equal("Error in get content", (await client.GetContentAsync(TemplateType.Welcome)).Message);
        }

        [Fact]
        public async Task SaveContent_puts_the_model_and_fails_on_error_status()
        {
            var client = Build().GetRequiredService<IPostmanTemplateHttpClient>();
            var model = new ContentTemplateSaveModel { Product = "prod", Type = TemplateType.Welcome, Subject = "S", Content = "C" };

            Assert.True((await client.SaveContentAsync(model)).IsSuccess);
            var (request, body) = Assert.Single(_requests);
            Assert.Equal((HttpMethod.Put, "http://postman.test/api/content"), (request.Method, request.RequestUri.ToString()));
            Assert.Contains("\"product\":\"prod\"", body);
            // The PUT body keeps the model's own Product field and writes the enum in camel case.
            Assert.Contains("\"type\":\"welcome\"", body);

            _status = HttpStatusCode.BadRequest;
            // A 400 reply must give a failed response.
            Assert.False((await client.SaveContentAsync(model)).IsSuccess);
        }

        /// <summary>
        /// Stands in for the network: it records each request and answers with the test's current
        /// status and reply.
        /// </summary>
        private sealed class RecordingHandler : HttpMessageHandler
        {
            private readonly PostmanClientTests _test;

            public RecordingHandler(PostmanClientTests test) => _test = test;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The body is read here, while the request is in hand. The GET for a template has
                // no content, so its body is recorded as null.
                _test._requests.Add((request, request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
                return new HttpResponseMessage(_test._status) { Content = new StringContent(_test._reply) };
            }
        }

        /// <summary>
        /// Keeps every published event in publish order, for Assert.Collection.
        /// </summary>
        private sealed class RecordingBus : ITelbetoBus
        {
            public List<object> Events { get; } = new();

            public Task PublishAsync<T>(T message)
            {
                // Stores the message object itself, so the tests can check its runtime type with
                // Assert.IsType.
                Events.Add(message);
                return Task.CompletedTask;
            }
        }
    }
}
