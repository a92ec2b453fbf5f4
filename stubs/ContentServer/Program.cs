// Working replacement for the content server: serves content/ on 127.0.0.1 and stores the car configuration upload.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

const string Prefix = "/app/ar/v2/";
const string Config = "carconfig.json";
string root = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(ProjectDir(), "content")) + Path.DirectorySeparatorChar;
int port = args.Length > 0 ? int.Parse(args[0]) : 5081;

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
var app = builder.Build();
app.Run(async ctx =>
{
    var req = ctx.Request;
    Console.WriteLine($"{req.Method} {req.Path}");
    string path = req.Path.Value;
    string rel = path == Prefix + "pro" ? "pro.json" : path.StartsWith(Prefix) ? path.Substring(Prefix.Length) : null;
    string file = rel == null ? null : Path.GetFullPath(Path.Combine(root, rel));
    if (file == null || !file.StartsWith(root))
    {
        ctx.Response.StatusCode = 404;
    }
    else if (HttpMethods.IsPost(req.Method) && rel == Config)
    {
        using var reader = new StreamReader(req.Body);
        string body = await reader.ReadToEndAsync();
        try
        {
            JsonDocument.Parse(body).Dispose();
            await File.WriteAllTextAsync(file, body);
        }
        catch (JsonException)
        {
            ctx.Response.StatusCode = 400;
        }
    }
    else if (HttpMethods.IsGet(req.Method) && File.Exists(file))
    {
        ctx.Response.ContentType = file.EndsWith(".json") ? "application/json" : "application/octet-stream";
        ctx.Response.ContentLength = new FileInfo(file).Length;
        await ctx.Response.SendFileAsync(file);
    }
    else
    {
        ctx.Response.StatusCode = File.Exists(file) ? 405 : 404;
    }
});
Console.WriteLine($"Content server on http://127.0.0.1:{port}, serving {root}");
app.Run($"http://127.0.0.1:{port}");

static string ProjectDir([CallerFilePath] string path = "") => Path.GetDirectoryName(path);
