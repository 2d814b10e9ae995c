/*
 * Stand-in for the messaging service: keeps templates in memory and prints each message it is
 * sent instead of delivering it. Every request needs a Bearer token.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Telbeto.Postman.Abstraction;
using Telbeto.Postman.Client.Abstraction.Model;
using Telbeto.Postman.Client.Abstraction.Model.Content;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase)));
var app = builder.Build();
var templates = new ConcurrentDictionary<(string Product, TemplateType Type), ContentTemplateModel>();

app.Use(async (ctx, next) =>
{
    if (!ctx.Request.Headers.Authorization.ToString().StartsWith("Bearer "))
        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
    else
        await next();
});

app.MapPost("/api/send/sms", (SmsContentRequest r, HttpContext ctx) => Print(ctx, "sms", r, null, r.Content));
app.MapPost("/api/send/email", (EmailContentRequest r, HttpContext ctx) => Print(ctx, "email", r, r.Subject, r.Content,
    $" cc: {Join(r.Cc)} bcc: {Join(r.Bcc)} attachments: {Join(r.Attachments?.Keys)}"));
app.MapPost("/api/send/pushNotification", (PushNotificationContentRequest r, HttpContext ctx) => Print(ctx, "pushNotification", r, r.Subject, r.Content));

app.MapPut("/api/content", (ContentTemplateSaveModel m) =>
{
    templates[(m.Product, m.Type)] = new ContentTemplateModel { Subject = m.Subject, Content = m.Content };
    return Results.Ok();
});
app.MapGet("/api/content", (string product, TemplateType type) =>
    templates.TryGetValue((product, type), out var t) ? Results.Ok(t) : Results.NotFound());

app.MapPost("/api/send/predefinedContent", (PredefinedContentRequest r, HttpContext ctx) =>
{
    if (!templates.TryGetValue((ctx.Request.Headers["X-Product"].ToString(), r.TemplateType), out var t))
        return Results.NotFound();

    string subject = t.Subject, content = t.Content;
    foreach (var value in JsonDocument.Parse(r.ValueAsJson ?? "{}").RootElement.EnumerateObject())
    {
        subject = subject?.Replace("{" + value.Name + "}", value.Value.ToString());
        content = content?.Replace("{" + value.Name + "}", value.Value.ToString());
    }
    return Print(ctx, JsonNamingPolicy.CamelCase.ConvertName(r.ContentProviderType?.ToString() ?? "predefined"), r, subject, content);
});

app.Run();

static IResult Print(HttpContext ctx, string channel, ContentRequestBase r, string subject, string content, string extra = "")
{
    if (r.Recipients is not { Count: > 0 })
        return Results.BadRequest("No recipient.");

    Console.WriteLine($"{channel} to {Join(r.Recipients)}: [{subject}] {content}{extra} (X-Product: {ctx.Request.Headers["X-Product"]}, X-Correlation-Id: {ctx.Request.Headers["X-Correlation-Id"]})");
    return Results.Ok();
}

static string Join(IEnumerable<string> values) => values == null ? "" : string.Join(",", values);
