using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Discord;
using Discord.Commands;
using Discord.Net.Rest;
using Discord.WebSocket;

/// <summary>
/// The start of the '>' bot: the client, the command modules of this assembly, the button handler
/// and the balances that survive a restart.
/// </summary>
partial class Program
{
    private DiscordSocketClient _client;
    private CommandService _commands;

    static void Main(string[] args) => new Program().MainAsync().GetAwaiter().GetResult();

    async Task MainAsync()
    {
        DiscordSocketConfig config = new DiscordSocketConfig { GatewayIntents = GatewayIntents.Guilds | GatewayIntents.GuildMessages | GatewayIntents.DirectMessages | GatewayIntents.MessageContent | GatewayIntents.GuildMembers };
        string apiUrl = Environment.GetEnvironmentVariable("DISCORD_API_URL");
        if (apiUrl != null)
            config.RestClientProvider = url => DefaultRestClientProvider.Create()(apiUrl);
        _client = new DiscordSocketClient(config);
        // Commands run beside the gateway, so what a command changes (a new channel) reaches the
        // cache while the command still runs.
        _commands = new CommandService(new CommandServiceConfig { DefaultRunMode = RunMode.Async });
        _client.Log += Log;
        _commands.Log += Log;
        await _commands.AddModulesAsync(Assembly.GetEntryAssembly(), null);
        await _commands.CreateModuleAsync("", module => module
            .AddCommand("rps", RockPaperScissorsAsync, command => command
                .AddParameter<SocketGuildUser>("user", parameter => { })
                .AddParameter<int>("stake", parameter => { }))
            .AddCommand("embed", EmbedAsync, command => command
                .AddParameter<string>("title", parameter => { })
                .AddParameter<string>("description", parameter => { })
                .AddParameter<string>("buttons", parameter => parameter.IsMultiple = true)));
        _client.MessageReceived += MessageReceivedAsync;
        _client.InteractionCreated += HandleInteractionAsync;
        _client.GuildAvailable += LoadData;

        await _client.LoginAsync(TokenType.Bot, Environment.GetEnvironmentVariable("DISCORD_TOKEN"));
        await _client.StartAsync();

        // Block this task until the program is closed.
        await Task.Delay(-1);
    }

    async Task MessageReceivedAsync(SocketMessage message)
    {
        int argPos = 0;
        if (message is SocketUserMessage userMessage && userMessage.HasCharPrefix('>', ref argPos))
            await _commands.ExecuteAsync(new SocketCommandContext(_client, userMessage), argPos, null);
    }

    /// <summary>
    /// >rps @user stake: the caller challenges that member for the stake, with Accept and Reject buttons.
    /// </summary>
    async Task RockPaperScissorsAsync(ICommandContext context, object[] args, IServiceProvider services, CommandInfo command)
    {
        SocketUser challenger = (SocketUser)context.User;
        SocketGuildUser challenged = (SocketGuildUser)args[0];
        int stake = (int)args[1];
        _activegames[challenger] = challenged;
        _stakes[challenger] = stake;
        _weapon[challenger] = "";
        _weapon[challenged] = "";
        _balances.TryAdd(challenger.Id, 0);
        _balances.TryAdd(challenged.Id, 0);
        await context.Channel.SendMessageAsync(
            embed: EmbedWithButtons.GetEmbed("**Rock-Paper-Scissors**", challenger.Mention + " challenges " + challenged.Mention + " for " + stake + "!"),
            components: EmbedWithButtons.GetButtons(
                ("Accept", "accept", ButtonStyle.Success),
                ("Reject", "reject", ButtonStyle.Danger)));
    }

    /// <summary>
    /// >embed title description label reply [label reply]...: an embed with one button per label,
    /// whose custom id is the label; a click answers with the reply ("_ _": no reply).
    /// </summary>
    async Task EmbedAsync(ICommandContext context, object[] args, IServiceProvider services, CommandInfo command)
    {
        string[] buttons = (string[])args[2];
        List<(string, string, ButtonStyle)> components = new List<(string, string, ButtonStyle)>();
        for (int i = 0; i + 1 < buttons.Length; i += 2)
        {
            components.Add((buttons[i], buttons[i], ButtonStyle.Primary));
            replies[buttons[i]] = buttons[i + 1];
        }
        await context.Channel.SendMessageAsync(
            embed: EmbedWithButtons.GetEmbed((string)args[0], (string)args[1]),
            components: EmbedWithButtons.GetButtons(components.ToArray()));
    }

    /// <summary>
    /// Says whether the condition of an "&lt;if ...&gt;" reply holds, as DataTable.Compute evaluates it.
    /// </summary>
    bool EvaluateBooleanExpression(string expression) => (bool)new System.Data.DataTable().Compute(expression, null);

    static string BalancesFile(ulong guildId) => Path.Combine(Environment.CurrentDirectory, "balances-" + guildId + ".json");

    void SaveData(ulong guildId) => File.WriteAllText(BalancesFile(guildId), JsonSerializer.Serialize(_balances));

    Task LoadData(SocketGuild guild)
    {
        if (File.Exists(BalancesFile(guild.Id)))
            _balances = JsonSerializer.Deserialize<Dictionary<ulong, float>>(File.ReadAllText(BalancesFile(guild.Id)));
        return Task.CompletedTask;
    }

    Task Log(LogMessage msg)
    {
        Console.WriteLine(msg.ToString());
        return Task.CompletedTask;
    }
}
