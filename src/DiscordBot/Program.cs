/*
 * Runs a Discord bot. It builds a socket client with intents for guilds, guild messages, direct
 * messages and message content. If DISCORD_API_URL is set, REST calls go to that URL. It loads
 * stored members, events, event members, accepted members and convoys from files, then logs in
 * with DISCORD_TOKEN and waits indefinitely. Each incoming message from anyone but the bot is
 * split into a command word and the remaining text. The command word selects a static handler,
 * which receives the message and that raw argument text.
 */
using System;
using System.Threading.Tasks;
using Discord.WebSocket;
using Discord;
using Discord.Net.Rest;

using DiscordBot.Classes;

namespace DiscordBot
{
    /// <summary>
    /// Holds the single socket client and routes incoming messages to the command handlers.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Blocks the process thread on the async entry point.
        /// </summary>
        public static void Main(string[] args) => new Program().MainAsync().GetAwaiter().GetResult();
        /// <summary>
        /// Set once when the type initializes, to the folder the program runs from rather than the
        /// current working directory.
        /// </summary>
        public static string RunningPath = AppDomain.CurrentDomain.BaseDirectory;
        private DiscordSocketClient client;

        /// <summary>
        /// Never completes normally, because the final delay has no timeout, so Main keeps the
        /// process alive.
        /// </summary>
        public async Task MainAsync()
        {
            // MessageContent is requested because the parser reads message text; without that
            // intent, Discord delivers most guild message text empty.
            DiscordSocketConfig config = new DiscordSocketConfig { GatewayIntents = GatewayIntents.Guilds | GatewayIntents.GuildMessages | GatewayIntents.DirectMessages | GatewayIntents.MessageContent };
            string apiUrl = Environment.GetEnvironmentVariable("DISCORD_API_URL");
            if (apiUrl != null)
                config.RestClientProvider = url => DefaultRestClientProvider.Create()(apiUrl);
            client = new DiscordSocketClient(config);
            client.Log += Log;

            // The stored data is loaded before the message handler is attached and before login,
            // so commands never run against lists that have not been read yet.
            Classes.MemberListClass.FileToMembers();
            Classes.EventListClass.FileToEvents();
            Classes.EventMembers.FileToEventMembers();
            Classes.EventMembers.FileToAcceptedMembers();
            Classes.ConvoyListClass.FileToConvoy();

            client.MessageReceived += MessageReceived;

            string token = Environment.GetEnvironmentVariable("DISCORD_TOKEN");

            await client.LoginAsync(TokenType.Bot, token);
            await client.StartAsync();

            // Block this task until the program is closed.
            await Task.Delay(-1);
        }

        /// <summary>
        /// Runs once for each message the client receives. Msg[1] is passed to handlers unchanged,
        /// so it can be null or begin with a space.
        /// </summary>
        private async Task MessageReceived(SocketMessage message)
        {
            // The bot's own messages (its help menus hold commands) are not commands.
            if (message.Author.Id == client.CurrentUser.Id)
                return;
            // Msg[0] is null when the text has no '!'; a null switch value matches no case, so
            // such messages are ignored.
            string[] Msg = BreakMessage(message);

            // Matching is exact and case-sensitive, so "!Help" or "!help," selects no handler and
            // the message is silently dropped.
            switch(Msg[0])
            {
                case "!help":
                    {
                        await Commands.Help(message, Msg[1]);
                        break;
                    }
                case "!showskills":
                    {
                        await Commands.Skills(message);
                        break;
                    }
                case "!info":
                    {
                        await Commands.CheckMembers(message, Msg[1]);
                        break;
                    }
                case "!roles":
                    {
                        await Member.Roles(message, Msg[1]);
                        break;
                    }
                case "!createuser":
                    {
                        await Commands.CreateUser(message, Msg[1]);
                        break;
                    }
                case "!deleteuser":
                    {
                        await Commands.DeleteUser(message, Msg[1]);
                        break;
                    }
                case "!list":
                    {
                        await Commands.ShowSkills(message, Msg[1]);
                        break;
                    }
                case "!edituser":
                    {
                        await Commands.UpdateDetails(message, Msg[1]);
                        break;
                    }
                case "!newevent":
                    {
                        await Classes.Event.CreateEvent(message, Msg[1]);
                        break;
                    }
                case "!events":
                    {
                        await Classes.Event.ShowEvents(message, Msg[1]);
                        break;
                    }
                case "!deleteevent":
                    {
                        await Classes.Event.DeleteEvent(message, Msg[1]);
                        break;
                    }
                case "!joinevent":
                    {
                        await Classes.EventMembers.JoinEvent(message, Msg[1]);
                        break;
                    }
                case "!eventinfo":
                    {
                        await Classes.Event.EventInfo(message, Msg[1]);
                        break;
                    }
                case "!eventaccept":
                    {
                        await Classes.EventMembers.EventAcceptMember(message, Msg[1]);
                        break;
                    }
                case "!leaveevent":
                    {
                        await Classes.EventMembers.EventDenyMember(message, Msg[1]);
                        break;
                    }
                case "!createconvoy":
                    {
                        await ConvoyClass.CreateConvoy(message, Msg[1]);
                        break;
                    }
                case "!convoy":
                    {
                        await ConvoyClass.ShowConvoy(message, Msg[1]);
                        break;
                    }
                case "!deleteconvoy":
                    {
                        await ConvoyClass.DeleteConvoy(message, Msg[1]);
                        break;
                    }
                case "!editconvoy":
                    {
                        await ConvoyClass.EditConvoy(message, Msg[1]);
                        break;
                    }

            }
        }

        /// <summary>
        /// Splits at the first '!' and the first space after it, discarding anything before the
        /// '!'. For "hi !list tanks", PrefixPos is 3 and CmdPos is 8, giving "!list" and " tanks"
        /// with its leading space kept.
        /// </summary>
        private string[] BreakMessage(SocketMessage message)
        {
            string[] TempMsg = new string[2];

            string RawMessage = message.ToString();
            int PrefixPos = RawMessage.IndexOf('!');
            if (PrefixPos == -1)
                return TempMsg;
            int CmdPos = RawMessage.IndexOf(' ', PrefixPos);

            // No arguments follow the command
            if (CmdPos == -1)
            {
                // With no space, the command runs to the end: "!help" gives CmdPos 5, command
                // "!help" and a null argument.
                CmdPos = RawMessage.Length;
                TempMsg[0] = RawMessage.Substring(PrefixPos, CmdPos - PrefixPos);
                TempMsg[1] = null;
                return TempMsg;
            }

            TempMsg[0] = RawMessage.Substring(PrefixPos, CmdPos - PrefixPos);
            TempMsg[1] = RawMessage.Substring(CmdPos, RawMessage.Length - CmdPos);

            return TempMsg;
        }

        /// <summary>
        /// Writes each client log entry to the console; no work is awaited, so an already completed
        /// task is returned.
        /// </summary>
        private Task Log(LogMessage msg)
        {
            Console.WriteLine(msg.ToString());
            return Task.CompletedTask;
        }

    }
}
