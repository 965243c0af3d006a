// A stand-in for Discord, so that the bots run and can be tested on a machine that can't reach it.
// It is not Discord: a small ASP.NET Core program on 127.0.0.1 that speaks the part of Discord's
// REST API (under /api/v10/) and gateway (/gateway) that the bots call, and plays the one guild
// of guild.json. It keeps that guild in memory and changes it as the bots ask (roles, channels,
// permission overwrites, messages); every answer is built from guild.json and from what the bots
// and the members send. Two control calls let a person or a test act as a member:
//   POST /stand-in/say    form fields user, channel, content: that member posts the message
//   POST /stand-in/click  form fields user, custom_id: that member clicks the button with that id
//                         on the newest bot message that carries it
// Each answers, once the bots have sent nothing for a second (15 s at most), with the messages the
// bots sent meanwhile. Every bot message is also printed on standard output.
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

// Serves the guild of guild.json to the bot processes. REST handlers change the in-memory guild
// under the gate lock, then push the matching gateway event to every connected session. The
// gateway handler answers identify with READY and GUILD_CREATE and then registers the session.
// Post records each bot message in sent, and each control call answers with the entries of sent
// added after the count it took before acting.
var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null)
    builder.WebHost.UseUrls("http://127.0.0.1:5005");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
app.UseWebSockets();

var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var guild = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "guild.json"))).AsObject();
string guildId = (string)guild["id"];
var gate = new object();
var sessions = new List<Session>();
var messages = new List<JsonObject>();
var sent = new List<JsonObject>();
var dmChannels = new Dictionary<string, (string BotId, JsonObject User)>();
long counter = 0;
long lastActivity = Environment.TickCount64;

// Snowflakes from the current time, as Discord makes them: Discord.Net reads creation times from them.
string NewId() => ((((ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 1420070400000UL) << 22)
    + (ulong)(Interlocked.Increment(ref counter) & 0x3FFFFF)).ToString();
JsonArray Entries(string name) => guild[name].AsArray();
JsonObject Find(string list, Func<JsonObject, bool> match) => Entries(list).Select(n => n.AsObject()).FirstOrDefault(match);
JsonObject Member(string userId) => Find("members", m => (string)m["user"]["id"] == userId);
JsonObject MemberNamed(string name) => Find("members", m => (string)m["user"]["username"] == name);
JsonObject Channel(string id) => Find("channels", c => (string)c["id"] == id);
JsonObject InGuild(JsonObject o)
{
    var copy = o.DeepClone().AsObject();
    copy["guild_id"] = guildId;
    return copy;
}

// The bot's user id is the first part of its token, in base64.
JsonObject BotUser(string token)
{
    // No token is checked here, so any token is accepted, unlike Discord, which answers an invalid
    // token with 401 Unauthorized.
    string part = token.Replace("Bot ", "").Split('.')[0];
    string id = Encoding.UTF8.GetString(Convert.FromBase64String(part.PadRight(part.Length + (4 - part.Length % 4) % 4, '=')));
    return new JsonObject { ["id"] = id, ["username"] = "bot" + id[^3..], ["discriminator"] = "0000", ["avatar"] = null, ["bot"] = true };
}
JsonObject Caller(HttpContext ctx) => BotUser(ctx.Request.Headers.Authorization.ToString());
async Task<JsonObject> Body(HttpContext ctx) => (await JsonNode.ParseAsync(ctx.Request.Body)).AsObject();

async Task Dispatch(string type, JsonObject data, string onlyBot = null)
{
    Session[] targets;
    lock (gate)
        targets = sessions.Where(s => onlyBot == null || s.BotId == onlyBot).ToArray();
    foreach (var session in targets)
        await session.Send(0, type, data.DeepClone());
}

// A change is dispatched first and answered after a moment, so the bot's cache holds it by then.
async Task<IResult> Changed(string type, JsonObject data, IResult answer)
{
    await Dispatch(type, data);
    await Task.Delay(200);
    return answer;
}

async Task<JsonObject> Post(string channelId, JsonObject author, JsonObject body)
{
    JsonObject message;
    string dmBot = null;
    lock (gate)
    {
        bool dm = dmChannels.TryGetValue(channelId, out var recipient);
        var channel = Channel(channelId);
        if (!dm && channel == null)
            return null;
        // mentions and mention_roles stay empty whatever the content holds, unlike Discord, which
        // lists the users and roles that the content mentions.
        message = new JsonObject
        {
            ["id"] = NewId(), ["type"] = 0, ["channel_id"] = channelId, ["author"] = author.DeepClone(),
            ["content"] = (string)body["content"] ?? "", ["timestamp"] = DateTimeOffset.UtcNow.ToString("o"),
            ["edited_timestamp"] = null, ["tts"] = false, ["mention_everyone"] = false, ["mentions"] = new JsonArray(),
            ["mention_roles"] = new JsonArray(), ["attachments"] = new JsonArray(), ["pinned"] = false, ["flags"] = 0,
            ["embeds"] = body["embeds"]?.DeepClone() ?? new JsonArray(), ["components"] = body["components"]?.DeepClone() ?? new JsonArray()
        };
        if (dm)
            dmBot = recipient.BotId;
        else
        {
            message["guild_id"] = guildId;
            var member = Member((string)author["id"])?.DeepClone().AsObject();
            member?.Remove("user");
            message["member"] = member;
        }
        messages.Add(message);
        if ((bool?)author["bot"] == true)
        {
            var embed = message["embeds"].AsArray().FirstOrDefault();
            var summary = new JsonObject
            {
                ["channel"] = dm ? "dm:" + recipient.User["username"] : (string)channel["name"],
                ["content"] = (string)message["content"],
                ["title"] = embed?["title"]?.DeepClone(),
                ["description"] = embed?["description"]?.DeepClone(),
                ["buttons"] = new JsonArray(message["components"].AsArray()
                    .SelectMany(row => row["components"]?.AsArray() ?? new JsonArray())
                    .Select(button => (JsonNode)new JsonObject { ["label"] = button["label"]?.DeepClone(), ["custom_id"] = button["custom_id"]?.DeepClone() })
                    .ToArray())
            };
            sent.Add(summary);
            Console.WriteLine(author["username"] + " -> " + summary.ToJsonString(json));
        }
    }
    await Dispatch("MESSAGE_CREATE", message, dmBot);
    return message;
}

// Waits until the bots have sent nothing for a second (15 s at most), then answers what they sent.
async Task<IResult> Answer(int from)
{
    long start = Environment.TickCount64;
    while (Environment.TickCount64 - start < 15000 && Environment.TickCount64 - Math.Max(start, Interlocked.Read(ref lastActivity)) < 1000)
        await Task.Delay(50);
    lock (gate)
        return Results.Json(new JsonArray(sent.Skip(from).Select(s => s.DeepClone()).ToArray()), json);
}

app.Use(async (ctx, next) =>
{
    if (ctx.Request.Path.StartsWithSegments("/api"))
        Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
    await next();
    if (ctx.Request.Path.StartsWithSegments("/api"))
        Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
});

app.MapGet("/api/v10/users/@me", (HttpContext ctx) => Results.Json(Caller(ctx), json));

app.MapGet("/api/v10/gateway/bot", (HttpContext ctx) => Results.Json(new JsonObject
{
    ["url"] = "ws://" + ctx.Request.Host + "/gateway", ["shards"] = 1,
    ["session_start_limit"] = new JsonObject { ["total"] = 1000, ["remaining"] = 1000, ["reset_after"] = 0, ["max_concurrency"] = 1 }
}, json));

app.MapPost("/api/v10/channels/{id}/messages", async (HttpContext ctx, string id) =>
    await Post(id, Caller(ctx), await Body(ctx)) is JsonObject message ? Results.Json(message, json) : Results.NotFound());

app.MapPost("/api/v10/users/@me/channels", async (HttpContext ctx) =>
{
    string botId = (string)Caller(ctx)["id"];
    string userId = (await Body(ctx))["recipient_id"].ToString();
    lock (gate)
    {
        var user = Member(userId)?["user"].AsObject();
        if (user == null)
            return Results.NotFound();
        string id = dmChannels.FirstOrDefault(d => d.Value.BotId == botId && d.Value.User == user).Key;
        if (id == null)
            dmChannels[id = NewId()] = (botId, user);
        return Results.Json(new JsonObject { ["id"] = id, ["type"] = 1, ["last_message_id"] = null, ["recipients"] = new JsonArray(user.DeepClone()) }, json);
    }
});

// The callback body is ignored here. A reply sent as the interaction's response (type 4) therefore
// never becomes a message and never reaches sent, unlike Discord, which posts it in the channel.
app.MapPost("/api/v10/interactions/{id}/{token}/callback", () => Results.NoContent());

// Nothing checks here whether the calling bot may manage that role, unlike Discord, which answers
// 403 when the bot lacks the permission or the role sits above its own.
app.MapMethods("/api/v10/guilds/{guild}/members/{user}/roles/{role}", new[] { "PUT", "DELETE" }, async (HttpContext ctx, string user, string role) =>
{
    JsonObject update;
    lock (gate)
    {
        var member = Member(user);
        if (member == null || Find("roles", r => (string)r["id"] == role) == null)
            return Results.NotFound();
        var roles = member["roles"].AsArray();
        var held = roles.FirstOrDefault(r => (string)r == role);
        if (ctx.Request.Method == "PUT" && held == null)
            roles.Add(role);
        if (ctx.Request.Method == "DELETE" && held != null)
            roles.Remove(held);
        update = InGuild(member);
    }
    return await Changed("GUILD_MEMBER_UPDATE", update, Results.NoContent());
});

app.MapPost("/api/v10/guilds/{guild}/channels", async (HttpContext ctx) =>
{
    var body = await Body(ctx);
    JsonObject channel;
    lock (gate)
    {
        channel = new JsonObject
        {
            ["id"] = NewId(), ["type"] = body["type"]?.DeepClone() ?? 0, ["name"] = body["name"]?.DeepClone(),
            ["position"] = Entries("channels").Count, ["permission_overwrites"] = body["permission_overwrites"]?.DeepClone() ?? new JsonArray(),
            ["parent_id"] = null, ["last_message_id"] = null
        };
        Entries("channels").Add(channel);
        channel = InGuild(channel);
    }
    return await Changed("CHANNEL_CREATE", channel, Results.Json(channel, json));
});

app.MapDelete("/api/v10/channels/{id}", async (string id) =>
{
    JsonObject channel;
    lock (gate)
    {
        channel = Channel(id);
        if (channel == null)
            return Results.NotFound();
        Entries("channels").Remove(channel);
        channel = InGuild(channel);
    }
    return await Changed("CHANNEL_DELETE", channel, Results.Json(channel, json));
});

app.MapPut("/api/v10/channels/{id}/permissions/{target}", async (HttpContext ctx, string id, string target) =>
{
    var body = await Body(ctx);
    JsonObject channel;
    lock (gate)
    {
        channel = Channel(id);
        if (channel == null)
            return Results.NotFound();
        var overwrites = channel["permission_overwrites"].AsArray();
        var old = overwrites.FirstOrDefault(o => (string)o["id"] == target);
        if (old != null)
            overwrites.Remove(old);
        overwrites.Add(new JsonObject { ["id"] = target, ["type"] = body["type"]?.DeepClone(), ["allow"] = body["allow"]?.DeepClone(), ["deny"] = body["deny"]?.DeepClone() });
        channel = InGuild(channel);
    }
    return await Changed("CHANNEL_UPDATE", channel, Results.NoContent());
});

app.Map("/gateway", async (HttpContext ctx) =>
{
    if (!ctx.WebSockets.IsWebSocketRequest)
        return;
    using var socket = await ctx.WebSockets.AcceptWebSocketAsync();
    var session = new Session(socket);
    await session.Send(10, null, new JsonObject { ["heartbeat_interval"] = 41250 });
    var buffer = new byte[8192];
    try
    {
        while (socket.State == WebSocketState.Open)
        {
            using var frame = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(buffer, ctx.RequestAborted);
                frame.Write(buffer, 0, result.Count);
            } while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close);
            if (result.MessageType == WebSocketMessageType.Close)
                break;
            var payload = JsonNode.Parse(frame.ToArray());
            switch ((int)payload["op"])
            {
                case 1: // heartbeat
                    await session.Send(11, null, null);
                    break;
                case 6: // resume: sessions are not kept, so the bot identifies anew
                    await session.Send(9, null, false);
                    break;
                case 2: // identify
                    var bot = BotUser((string)payload["d"]["token"]);
                    JsonObject full;
                    lock (gate)
                    {
                        if (Member((string)bot["id"]) == null)
                            Entries("members").Add(new JsonObject
                            {
                                ["user"] = bot.DeepClone(), ["roles"] = new JsonArray(), ["joined_at"] = DateTimeOffset.UtcNow.ToString("o"),
                                ["deaf"] = false, ["mute"] = false, ["flags"] = 0
                            });
                        full = guild.DeepClone().AsObject();
                    }
                    full["unavailable"] = false;
                    full["member_count"] = full["members"].AsArray().Count;
                    full["large"] = false;
                    full["joined_at"] = DateTimeOffset.UtcNow.ToString("o");
                    foreach (var empty in new[] { "threads", "voice_states", "guild_scheduled_events", "emojis", "features", "stickers" })
                        full[empty] = new JsonArray();
                    await session.Send(0, "READY", new JsonObject
                    {
                        ["v"] = 10, ["user"] = bot, ["session_id"] = NewId(), ["resume_gateway_url"] = "ws://" + ctx.Request.Host + "/gateway",
                        ["guilds"] = new JsonArray(new JsonObject { ["id"] = guildId, ["unavailable"] = true }),
                        ["private_channels"] = new JsonArray(), ["relationships"] = new JsonArray(),
                        ["application"] = new JsonObject { ["id"] = bot["id"].DeepClone(), ["flags"] = 0 }
                    });
                    await session.Send(0, "GUILD_CREATE", full);
                    session.BotId = (string)bot["id"];
                    lock (gate)
                        sessions.Add(session);
                    break;
            }
        }
    }
    catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
    {
    }
    lock (gate)
        sessions.Remove(session);
});

app.MapPost("/stand-in/say", async (HttpContext ctx) =>
{
    var form = await ctx.Request.ReadFormAsync();
    JsonObject member, channel;
    int from;
    string content;
    lock (gate)
    {
        member = MemberNamed(form["user"]);
        channel = Find("channels", c => (string)c["name"] == form["channel"]);
        // As Discord's own client does, a mention of a member by name is sent as a mention by id.
        content = Regex.Replace(form["content"].ToString(), @"<@(\w+)>", m => MemberNamed(m.Groups[1].Value) is JsonObject named ? "<@" + named["user"]["id"] + ">" : m.Value);
        from = sent.Count;
    }
    if (member == null || channel == null)
        return Results.NotFound("No member or channel of that name.");
    await Post((string)channel["id"], member["user"].AsObject(), new JsonObject { ["content"] = content });
    return await Answer(from);
});

app.MapPost("/stand-in/click", async (HttpContext ctx) =>
{
    var form = await ctx.Request.ReadFormAsync();
    string customId = form["custom_id"];
    JsonObject interaction;
    int from;
    lock (gate)
    {
        var member = MemberNamed(form["user"]);
        var message = messages.LastOrDefault(m => (bool?)m["author"]["bot"] == true && m["components"].AsArray()
            .Any(row => row["components"]?.AsArray().Any(button => (string)button["custom_id"] == customId) == true));
        if (member == null || message == null)
            return Results.NotFound("No member of that name, or no bot message with that button.");
        interaction = new JsonObject
        {
            ["id"] = NewId(), ["application_id"] = message["author"]["id"].DeepClone(), ["type"] = 3, ["token"] = "stand-in-" + NewId(),
            ["version"] = 1, ["channel_id"] = message["channel_id"].DeepClone(), ["message"] = message.DeepClone(),
            ["data"] = new JsonObject { ["custom_id"] = customId, ["component_type"] = 2 },
            ["locale"] = "en-US", ["entitlements"] = new JsonArray(), ["authorizing_integration_owners"] = new JsonObject(), ["app_permissions"] = "0"
        };
        if (message["guild_id"] != null)
        {
            var clicker = member.DeepClone().AsObject();
            // Every clicker gets permissions "0" here, whereas Discord sends the member's computed
            // permissions in that channel.
            clicker["permissions"] = "0";
            interaction["guild_id"] = guildId;
            interaction["guild_locale"] = "en-US";
            interaction["member"] = clicker;
        }
        else
            interaction["user"] = member["user"].DeepClone();
        from = sent.Count;
    }
    await Dispatch("INTERACTION_CREATE", interaction, (string)interaction["application_id"]);
    return await Answer(from);
});

app.MapFallback((HttpContext ctx) =>
{
    Console.WriteLine("Not served: " + ctx.Request.Method + " " + ctx.Request.Path);
    return Results.NotFound();
});

app.Run();

/// <summary>One bot's gateway connection: its frames go out one at a time, dispatches numbered.</summary>
class Session(WebSocket socket)
{
    private readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);
    private int sequence;
    public string BotId { get; set; }

    public async Task Send(int op, string type, JsonNode data)
    {
        await sending.WaitAsync();
        try
        {
            var frame = new JsonObject { ["op"] = op, ["d"] = data, ["s"] = type == null ? null : ++sequence, ["t"] = type };
            await socket.SendAsync(Encoding.UTF8.GetBytes(frame.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException)
        {
            // A bot that went away gets nothing.
        }
        finally
        {
            sending.Release();
        }
    }
}
