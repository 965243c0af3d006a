/*
 * Two Discord command handlers that reply with usage text. The parameterless "Help" sends one
 * fixed listing of every command. "HelpCommand" takes a single word and replies with a description
 * of just that command. Some examples embed live guild data taken from the command context at
 * reply time, such as a role mention, a channel name or the caller's own mention.
 */
using System;
using System.Threading.Tasks;
using Discord;
using Discord.Commands;

/// <summary>
/// Command module; ReplyAsync sends each answer to the channel the command came from.
/// </summary>
public class HelpCommand : ModuleBase<SocketCommandContext>
{
    [Command("Help"), Summary("Help command.")]
    public async Task Help()
    {
        // Each entry reads "name - parameters - restriction". The restrictions here are only
        // descriptive; the commands that enforce them do their own checks.
        string output = "ALL COMMANDS:" + Environment.NewLine;
        output += "test - no parameters." + Environment.NewLine;
        output += "testinput - string toRepeat" + Environment.NewLine;
        output += "GRI - Role getRoleID" + Environment.NewLine;
        // The double newline ends the group of diagnostic commands.
        output += "GCI - Channel getChannelID" + Environment.NewLine + Environment.NewLine;
        output += "Grondwet - no parameters" + Environment.NewLine + Environment.NewLine;
        output += "User - User showUserData - Amount of data depends on your role" + Environment.NewLine;
        output += "StartVoting - no parameters - only for Server Admin" + Environment.NewLine;
        output += "StopVoting - no parameters - only for Server Admin" + Environment.NewLine;
        output += "AddCrime - User committer; string Crime - only for Opperrechter" + Environment.NewLine;
        output += "EndJudge - User convict; string Crime; string Punishment - only for Opperrechter" + Environment.NewLine;
        output += "Forgive - User convict; string Crime - only for Opperrechter" + Environment.NewLine + Environment.NewLine;
        output += "Help - no parameters" + Environment.NewLine;
        output += "HelpCommand - string Command";
        // The whole listing goes out as a single message.
        await ReplyAsync(output);
    }
    [Command("HelpCommand"), Summary("Help about specified command")]
    public async Task Help(string command)
    {
        // Lowercasing makes the match case-insensitive. Every label includes the leading ">", so
        // ">GRI" becomes ">gri" and matches, while "gri" without it falls to the default case.
        switch(command.ToLower())
        {
            case ">test":
                await ReplyAsync("Tests the bot. Correct output: Test Finished. Success.");
                break;
            case ">testinput":
                await ReplyAsync("Tests the bot. Correct output: Test Finished. + the string you passed as parameter.");
                break;
            case ">gri":
                // If there is no guild (for example in a direct message) or no role is returned,
                // the null-conditionals give null. Concatenating null adds nothing, so the example
                // ends after ">GRI " instead of throwing.
                await ReplyAsync("Gets the Role ID of the passed parameter. Example: >GRI " + Context.Guild?.GetRole(366298374875512834)?.Mention);
                break;
            case ">gci":
                // This is the same channel ID that the voting entries below print.
                await ReplyAsync("Gets the Channel ID of the passed parameter. Example: >GCI " + Context.Guild?.GetChannel(365877711606120468)?.ToString());
                break;
            case ">grondwet":
                await ReplyAsync("Gives you a link to the Constitution.");
                break;
            case ">user":
                await ReplyAsync("Gives you the user data about the mentioned user. Role extra: Strafblad if your role is Rechtssecretaris.");
                break;
            case ">startvoting":
                await ReplyAsync("Grants everyone access to the " + Context.Guild?.GetChannel(365877711606120468)?.ToString() + " channel. ONLY FOR THE SERVER ADMIN");
                break;
            case ">stopvoting":
                await ReplyAsync("Forfeits everyone access to the " + Context.Guild?.GetChannel(365877711606120468)?.ToString() + " channel. ONLY FOR THE SERVER ADMIN");
                break;
            case ">addcrime":
                // The caller's own mention serves as a sample user argument in the example.
                await ReplyAsync("Adds a crime to someone's police sheet. Example: >AddCrime " + Context.User.Mention + " betrayal");
                break;
            case ">endjudge":
                await ReplyAsync("Adds a punishment to someone's police sheet. Example: >EndJudge " + Context.User.Mention + " betrayal banishment");
                break;
            case ">forgive":
                await ReplyAsync("Forgives a user a crime. Example: >Forgive " + Context.User.Mention + " betrayal");
                break;
            case ">help":
                await ReplyAsync("Shows the help about all commands.");
                break;
            case ">helpcommand":
                await ReplyAsync("Shows the help about one specific command. Example: >helpcommand >GRI");
                break;
            // An unknown name is echoed back with the correct usage form.
            default:
                await ReplyAsync("No help about " + command + ". Example: >helpcommand >GRI");
                break;
        }
    }
}
