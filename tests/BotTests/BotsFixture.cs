using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Starts the Discord stand-in and both bots as the README does (the built programs, with their
/// settings, on a free port of 127.0.0.1) and stops them afterwards. Each bot runs in a temporary
/// folder, so no test writes a file of the checkout: the guild bot from a copy of its build laid
/// out as its code expects (bin/Debug beside Resources two folders up).
/// </summary>
public sealed class BotsFixture : IDisposable
{
    public const string GuildId = "365064128563511298";
    public const string Alice = "365000000000000001", Bob = "365000000000000002", Carol = "365000000000000003";
    static readonly string Root = FindRoot();
    readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
    readonly string apiUrl;
    readonly Process standIn;
    Process guildBot, commandBot;

    public string GuildBotFolder { get; } = Directory.CreateTempSubdirectory("guild-bot-").FullName;
    public string CommandBotFolder { get; } = Directory.CreateTempSubdirectory("command-bot-").FullName;

    public BotsFixture()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        http.BaseAddress = new Uri($"http://127.0.0.1:{port}/");
        apiUrl = http.BaseAddress + "api/v10/";
        standIn = Start(Path.Combine(Root, "stubs/DiscordStandIn/bin/Debug/net10.0/DiscordStandIn.dll"), Root, null, "--urls", http.BaseAddress.ToString());

        string build = Path.Combine(GuildBotFolder, "bin", "Debug"), built = Path.Combine(Root, "src/DiscordBot/bin/Debug");
        // Every file of the guild bot's build is copied with its relative path kept, under
        // GuildBotFolder/bin/Debug. File.Copy runs without overwrite, which works because the
        // folder is freshly created.
        foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(build, Path.GetRelativePath(built, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Directory.CreateDirectory(Path.Combine(GuildBotFolder, "Resources"));
        foreach (string file in Directory.GetFiles(Path.Combine(Root, "src/DiscordBot/Resources")))
            File.Copy(file, Path.Combine(GuildBotFolder, "Resources", Path.GetFileName(file)));
        RestartGuildBot();
        RestartCommandBot();
    }

    public string MemberFile => Path.Combine(GuildBotFolder, "Resources", "memberList.csv");
    public string BalancesFile => Path.Combine(CommandBotFolder, "balances-" + GuildId + ".json");

    public void RestartGuildBot() => guildBot = Restart(guildBot, Path.Combine(GuildBotFolder, "bin/Debug/DiscordBot.dll"), Path.Combine(GuildBotFolder, "bin/Debug"),
        "NDAwMDAwMDAwMDAwMDAwMTAx.StandIn.guild-bot-token-for-the-stand-in");

    /// <summary>
    /// The command bot runs from its build folder but with CommandBotFolder as its working
    /// directory. Because it writes balances relative to Environment.CurrentDirectory, its file
    /// lands where BalancesFile points.
    /// </summary>
    public void RestartCommandBot() => commandBot = Restart(commandBot, Path.Combine(Root, "src/bin/Debug/net10.0/Bot.dll"), CommandBotFolder,
        "NDAwMDAwMDAwMDAwMDAwMTAy.StandIn.command-bot-token-for-the-stand-in");

    Process Restart(Process running, string program, string workingDirectory, string token)
    {
        Stop(running);
        return Start(program, workingDirectory, token);
    }

    /// <summary>Starts a program; a bot is started once it says it is ready, the stand-in once it answers.</summary>
    Process Start(string program, string workingDirectory, string token, params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { WorkingDirectory = workingDirectory, RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(program);
        foreach (string arg in args)
            info.ArgumentList.Add(arg);
        info.Environment["DISCORD_TOKEN"] = token;
        info.Environment["DISCORD_API_URL"] = apiUrl;
        var ready = new TaskCompletionSource();
        var process = new Process { StartInfo = info };
        process.OutputDataReceived += (_, line) =>
        {
            // This is the line the bots' Log handler prints when Discord.Net's gateway reports
            // Ready.
            if (line.Data?.Contains("Gateway     Ready") == true)
                ready.TrySetResult();
        };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        var deadline = DateTime.UtcNow.AddSeconds(60);
        while (token == null && !ready.Task.IsCompleted && DateTime.UtcNow < deadline)
        {
            try
            {
                http.GetAsync("api/v10/users/@me").Wait();
                ready.TrySetResult();
            }
            catch (AggregateException)
            {
                Thread.Sleep(200);
            }
        }
        if (!ready.Task.Wait(deadline - DateTime.UtcNow))
            throw new TimeoutException(program + " did not start.");
        return process;
    }

    static void Stop(Process process)
    {
        if (process == null)
            return;
        // Kill(true) ends the whole process tree started by dotnet, not just the top process.
        process.Kill(true);
        process.WaitForExit();
    }

    public Task<List<Reply>> Say(string user, string content, string channel = "general") =>
        Post("stand-in/say", ("user", user), ("channel", channel), ("content", content));

    public Task<List<Reply>> Click(string user, string customId) => Post("stand-in/click", ("user", user), ("custom_id", customId));

    async Task<List<Reply>> Post(string path, params (string Name, string Value)[] fields)
    {
        var response = await http.PostAsync(path, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Name, f.Value))));
        response.EnsureSuccessStatusCode();
        return JsonSerializer.Deserialize<List<Reply>>(await response.Content.ReadAsStringAsync());
    }

    /// <summary>The id on the line of a listing (events, convoys) that holds the text.</summary>
    public static string IdOn(string listing, string text) =>
        Regex.Match(listing, @"^(?:ID: )?(\d+) .*" + Regex.Escape(text), RegexOptions.Multiline).Groups[1].Value;

    static string FindRoot()
    {
        string folder = AppContext.BaseDirectory;
        // Walks up from the test's output folder until it reaches the folder that holds
        // BackEnd.slnx. The relative paths above resolve against that folder.
        while (!File.Exists(Path.Combine(folder, "BackEnd.slnx")))
            folder = Path.GetDirectoryName(folder);
        return folder;
    }

    public void Dispose()
    {
        Stop(guildBot);
        Stop(commandBot);
        Stop(standIn);
        Directory.Delete(GuildBotFolder, true);
        Directory.Delete(CommandBotFolder, true);
    }
}

public record Reply(
    [property: JsonPropertyName("channel")] string Channel,
    [property: JsonPropertyName("content")] string Content,
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("description")] string Description,
    [property: JsonPropertyName("buttons")] List<Button> Buttons);

public record Button([property: JsonPropertyName("label")] string Label, [property: JsonPropertyName("custom_id")] string CustomId);

[CollectionDefinition("bots")]
public class BotsCollection : ICollectionFixture<BotsFixture>
{
}
