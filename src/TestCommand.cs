/*
 * Diagnostic commands: two confirm that the bot answers, one of them echoing its argument. The
 * other two print the numeric ID of a role or channel that the framework resolves from the
 * argument.
 */
using System;
using System.Threading.Tasks;
using Discord;
using Discord.Commands;

public class TestCommand : ModuleBase<SocketCommandContext>
{
    [Command("test"), Summary("tests the bot.")]
    public async Task TestAsync()
    {
        await ReplyAsync("Test Finished. Success.");
    }
    [Command("testinput"), Summary("tests the bot input.")]
    public async Task TestInputAsync([Summary("string to repeat.")]string str)
    {
        await ReplyAsync("Test Finished. " + str);
    }
    [Command("GRI"), Summary("Get Role ID")]
    public async Task GRIAsync([Summary("Role")]Discord.WebSocket.SocketRole role)
    {
        await ReplyAsync(role.Id.ToString());
    }
    [Command("GCI"), Summary("Get Channel ID")]
    public async Task GCIAsync([Summary("Channel")]Discord.WebSocket.SocketChannel channel)
    {
        await ReplyAsync(channel.Id.ToString());
    }
}
