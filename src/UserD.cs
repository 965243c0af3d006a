/*
 * Commands for a guild that show member data and run a voting period. StartVoting gives one fixed
 * role to every member; StopVoting takes it back and recreates the "voting" text channel. The
 * module also keeps a per-user crime record in a text file under the working directory's users
 * folder: one ".u" file per user, named by the discriminator, with one "crime;punishment;forgiven"
 * line per entry. AddCrime appends a line with the placeholders "nog geen" and "nvt". EndJudge
 * replaces "nog geen" with a punishment, and Forgive then turns "nvt" into "ok", but only on lines
 * that already have a punishment. The crime commands require the caller to hold one fixed role,
 * while the voting commands require guild Administrator permission.
 */
using Discord;
using Discord.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// Holds no fields; all persistent state lives in the record files.
/// </summary>
public class UserD : ModuleBase<SocketCommandContext>
{
    /// <summary>
    /// The reply is built line by line. The game, government, roles, bot and status lines are shown
    /// to any caller. The Strafblad section is added only when the caller holds Rechtssecretaris.
    /// </summary>
    [Command("User"), Summary("Shows User Data -- Data depending on your Role")]
    public async Task User(Discord.WebSocket.SocketGuildUser user)
    {
        string output = "Data on " + user.Mention + " ---" + Environment.NewLine;
        output += "Playing Game: ";
        // Only the first activity is checked. The ?? "" folds both "no activity" and empty text
        // into the "False" case.
        if ((user.Activities.FirstOrDefault()?.ToString() ?? "") == "")
            output += "False" + Environment.NewLine;
        else
            output += "True: " + (user.Activities.FirstOrDefault()?.ToString() ?? "") + Environment.NewLine;
        Discord.WebSocket.SocketRole Kanselier = user.Guild.GetRole(365877094988775445);
        Discord.WebSocket.SocketRole Rechtssecretaris = user.Guild.GetRole(365877005528334337);
        Discord.WebSocket.SocketRole ActorUltimus = user.Guild.GetRole(365877051153973248);
        Discord.WebSocket.SocketRole Opperrechter = user.Guild.GetRole(365877244901457922);
        // The member's roles are copied into a list so that membership can be tested with
        // Contains.
        List<Discord.WebSocket.SocketRole> Roles = new List<Discord.WebSocket.SocketRole>();
        foreach (Discord.WebSocket.SocketRole r in user.Roles)
        {
            Roles.Add(r);
        }
        // True when the member holds at least one of the four roles fetched above.
        output += "In de Regering: " + ((((Roles.Contains(Kanselier)) || (Roles.Contains(Rechtssecretaris))
            || (Roles.Contains(ActorUltimus))) || (Roles.Contains(Opperrechter))).ToString() + Environment.NewLine);
        output += "Roles: ";
        // The role stored in Everyone is left out; every other role is printed as a mention
        // followed by "; ".
        Discord.WebSocket.SocketRole Everyone = user.Guild.GetRole(365064128563511298);
        foreach (Discord.WebSocket.SocketRole r in user.Roles)
        {
            if (r != Everyone)
            {
                output += r.Mention + "; ";
            }
        }
        output += Environment.NewLine;
        output += "Bot: " + user.IsBot.ToString() + Environment.NewLine;
        output += "Status: " + user.Status.ToString() + Environment.NewLine;
        // These are the caller's roles, not the target's, and they decide whether the record is
        // shown.
        Discord.WebSocket.SocketGuildUser u = (Discord.WebSocket.SocketGuildUser)Context.User;
        List<Discord.WebSocket.SocketRole> callerRoles = new List<Discord.WebSocket.SocketRole>();
        foreach (Discord.WebSocket.SocketRole r in u.Roles)
        {
            callerRoles.Add(r);
        }
        // Calling Strafblad also creates an empty record file for the target if none exists.
        if (callerRoles.Contains(Rechtssecretaris))
        {
            output += "Strafblad: " + Strafblad(user);
        }
        await ReplyAsync(output);
    }

    /// <summary>
    /// Returns the display text of a user's record, creating the users folder when it is missing.
    /// There are three outcomes: with no file, it creates one and returns "N/A; aanmaken..."
    /// followed by "Gemaakt."; with an empty file, it returns "Leeg Strafblad."; otherwise it
    /// returns a header plus one indented line per entry.
    /// </summary>
    private string Strafblad(Discord.WebSocket.SocketGuildUser user)
    {
        string output = "N/A; aanmaken..." + Environment.NewLine;
        if (!Directory.Exists(Environment.CurrentDirectory + "/users/"))
        {
            Directory.CreateDirectory(Environment.CurrentDirectory + "/users/");
        }
        if (File.Exists(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u"))
        {
            if (File.ReadAllText(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u") == "")
            {
                output = "Leeg Strafblad." + Environment.NewLine;
            }
            else
            {
                output = "Misdaden - Bijhorende Straf - Vergeving" + Environment.NewLine;
                foreach (string s in File.ReadAllLines(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u"))
                {
                    // Each line needs three ';'-separated fields, and a line with fewer throws
                    // IndexOutOfRangeException. Example: "betrayal;nog geen;nvt" is shown as "
                    // betrayal - nog geen - nvt".
                    string misdaad = s.Split(';')[0];
                    string straf = s.Split(';')[1];
                    string vergeven = s.Split(';')[2];
                    output += "    " + misdaad + " - " + straf + " - " + vergeven + Environment.NewLine;
                }
                output.Remove(output.Length - 4, 4);
            }
        }
        else
        {
            // File.Create returns an open stream. Disposing it at once closes the handle, so later
            // reads and writes can open the file.
            FileStream fs = File.Create(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u");
            fs.Dispose();
            output += "Gemaakt.";
        }
        return output;
    }
    /// <summary>
    /// Only members with Administrator permission get a response; for anyone else the command does
    /// nothing. For N members in Guild.Users it makes N role additions and sends N confirmation
    /// messages before the final reply.
    /// </summary>
    [Command("StartVoting"), Summary("Starts the voting. Only for Admin.")]
    public async Task StartVoting()
    {
        Discord.WebSocket.SocketGuildUser u = (Discord.WebSocket.SocketGuildUser)Context.User;
        if (u.GuildPermissions.Administrator)
        {
            // Each member gets the role, including members who already hold it.
            foreach (Discord.WebSocket.SocketGuildUser us in u.Guild.Users)
            {
                await us.AddRoleAsync(u.Guild.GetRole(366298374875512834));
                await Context.Channel.SendMessageAsync("Added role " + u.Guild.GetRole(366298374875512834).ToString() + " to user " + us.ToString());
            }
            await ReplyAsync("Finished. Start the vote.");
        }
    }
    /// <summary>
    /// Removes the voting role from the members who hold it. It then deletes and recreates every
    /// text channel named "voting" and sets permission overwrites on the new channel.
    /// </summary>
    [Command("StopVoting"), Summary("Stops the voting. Only for Admin")]
    public async Task StopVoting()
    {
        Discord.WebSocket.SocketGuildUser u = (Discord.WebSocket.SocketGuildUser)Context.User;
        if (u.GuildPermissions.Administrator)
        {
            foreach (Discord.WebSocket.SocketGuildUser us in u.Guild.Users)
            {
                List<Discord.WebSocket.SocketRole> roles = new List<Discord.WebSocket.SocketRole>();
                foreach (Discord.WebSocket.SocketRole r in us.Roles)
                {
                    roles.Add(r);
                }
                // Only members who hold the role get a removal call and a message.
                if (roles.Contains(u.Guild.GetRole(366298374875512834)))
                {
                    await us.RemoveRoleAsync(u.Guild.GetRole(366298374875512834));
                    await Context.Channel.SendMessageAsync("Removed role " + u.Guild.GetRole(366298374875512834).ToString() + " from user " + us.ToString());
                }
            }
            // The channels list is a copy taken before the loop, so deleting and creating channels
            // inside the loop does not change what is being iterated.
            List<Discord.WebSocket.SocketTextChannel> channels = u.Guild.TextChannels.ToList();
            // If no text channel is named "voting", id stays 0, the lookup below finds no channel,
            // and the overwrites are skipped.
            ulong id = 0;
            foreach (Discord.WebSocket.SocketTextChannel ch in channels)
            {
                if (ch.Name == "voting")
                {
                    await ch.DeleteAsync();
                    // If several channels share the name, each one is replaced and id keeps the ID
                    // of the last new one.
                    Discord.Rest.RestChannel rc = await u.Guild.CreateTextChannelAsync("voting");
                    id = rc.Id;
                }
            }
            Discord.WebSocket.SocketTextChannel stc = u.Guild.GetTextChannel(id);
            if (stc != null)
            {
                // The values map by position to the constructor's parameter order. This role gets
                // the first two allowed, the next three denied and the rest inherited; the second
                // overwrite allows the first nine.
                await stc.AddPermissionOverwriteAsync(u.Guild.GetRole(365877963432132619),
                        new OverwritePermissions(PermValue.Allow, PermValue.Allow, PermValue.Deny, PermValue.Deny, PermValue.Deny, PermValue.Inherit, PermValue.Inherit,
                        PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit,
                        PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit));
                await stc.AddPermissionOverwriteAsync(u.Guild.GetRole(365064128563511298),
                        new OverwritePermissions(PermValue.Allow, PermValue.Allow, PermValue.Allow, PermValue.Allow, PermValue.Allow, PermValue.Allow,
                        PermValue.Allow, PermValue.Allow, PermValue.Allow, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit,
                        PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit, PermValue.Inherit));
            }
            await ReplyAsync("Stopped the vote.");
        }
    }
    [Command("AddCrime"), Summary("Adds a crime to a user. ONLY for Opperrechter")]
    public async Task AddCrime(Discord.WebSocket.SocketGuildUser user, string crime)
    {
        Discord.WebSocket.SocketGuildUser u = (Discord.WebSocket.SocketGuildUser)Context.User;
        List<Discord.WebSocket.SocketRole> Roles = new List<Discord.WebSocket.SocketRole>();
        foreach (Discord.WebSocket.SocketRole r in u.Roles)
        {
            Roles.Add(r);
        }
        // The role is looked up in the target's guild and checked against the caller's roles.
        if (!Roles.Contains(user.Guild.GetRole(365877244901457922)))
        {
            await ReplyAsync("You aren't allowed to execute this command.");
            return;
        }
        if (!Directory.Exists(Environment.CurrentDirectory + "/users/"))
        {
            Directory.CreateDirectory(Environment.CurrentDirectory + "/users/");
        }
        string path = Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u";
        // A missing file is treated as an empty record, so the append path is the same in both
        // cases.
        string[] dump = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        List<string> list = new List<string>(); foreach(string s in dump)
        {
            list.Add(s);
        }
        // EndJudge and Forgive match exactly these placeholders, so a new entry starts out
        // unpunished and unforgiven.
        list.Add(crime + ";nog geen;nvt");
        File.WriteAllLines(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u", list);
        // This runs after writing, so the reply includes the new line and the file already exists.
        await ReplyAsync("Strafblad:" + Environment.NewLine + Strafblad(user));
    }
    [Command("EndJudge"), Summary("Finishes the judging")]
    public async Task Judge(Discord.WebSocket.SocketGuildUser user, string crime, string punishment)
    {
        if (!((Discord.WebSocket.SocketGuildUser)Context.User).Roles.Contains(user.Guild.GetRole(365877244901457922)))
        {
            await ReplyAsync("You aren't allowed to execute this command.");
            return;
        }
        bool crimecheck = false;
        if (!Directory.Exists(Environment.CurrentDirectory + "/users/"))
        {
            Directory.CreateDirectory(Environment.CurrentDirectory + "/users/");
        }
        // A missing file is created empty and counts as having no such crime.
        if (File.Exists(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u"))
        {
            if (File.ReadAllText(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u") == "")
            {
                crimecheck = false;
            }
            else
            {
                foreach (string s in File.ReadAllLines(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u"))
                {
                    string misdaad = s.Split(';')[0];
                    if (misdaad == crime)
                    {
                        crimecheck = true;
                    }
                }
            }
        }
        else
        {
            FileStream fs = File.Create(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u");
            fs.Dispose();
            crimecheck = false;
        }
        if (crimecheck == false)
        {
            await ReplyAsync("Je kunt " + user.Mention + " niet berechten voor " + crime + ". Hij heeft de misdaad niet begaan.");
        }
        // One matching crime field is enough to reach this point. Lines that are already punished
        // or forgiven are written back unchanged, and the success reply is sent either way.
        if (crimecheck == true)
        {
            string final = "";
            foreach (string s in File.ReadAllLines(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u"))
            {
                string misdaad = s.Split(';')[0];
                string straf = s.Split(';')[1];
                string vergeven = s.Split(';')[2];
                if ((misdaad == crime) && (straf == "nog geen") && (vergeven == "nvt"))
                {
                    straf = punishment;
                }
                // The whole file is replaced by the rebuilt text, with one Environment.NewLine
                // after each line.
                final += misdaad + ";" + straf + ";" + vergeven + Environment.NewLine;
            }
            File.WriteAllText(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u", final);
            await ReplyAsync("U heeft " + user.Mention + " gestraft voor " + crime);
        }
    }
    /// <summary>
    /// Follows the same shape as EndJudge, but it only changes matching lines that already have a
    /// punishment and still read "nvt", marking them "ok". An entry must therefore be judged before
    /// it can be forgiven. Example: "betrayal;banishment;nvt" becomes "betrayal;banishment;ok",
    /// while "betrayal;nog geen;nvt" stays as it is.
    /// </summary>
    [Command("Forgive"), Summary("Forgives a user a crime.")]
    public async Task Forgive(Discord.WebSocket.SocketGuildUser user, string crime)
    {
        if (!((Discord.WebSocket.SocketGuildUser)Context.User).Roles.Contains(user.Guild.GetRole(365877244901457922)))
        {
            await ReplyAsync("You aren't allowed to execute this command.");
            return;
        }
        bool crimecheck = false;
        if (!Directory.Exists(Environment.CurrentDirectory + "/users/"))
        {
            Directory.CreateDirectory(Environment.CurrentDirectory + "/users/");
        }
        if (File.Exists(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u"))
        {
            if (File.ReadAllText(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u") == "")
            {
                crimecheck = false;
            }
            else
            {
                foreach (string s in File.ReadAllLines(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u"))
                {
                    string misdaad = s.Split(';')[0];
                    if (misdaad == crime)
                    {
                        crimecheck = true;
                    }
                }
            }
        }
        else
        {
            FileStream fs = File.Create(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u");
            fs.Dispose();
            crimecheck = false;
        }
        // The failure reply uses the same wording as EndJudge's.
        if (crimecheck == false)
        {
            await ReplyAsync("Je kunt " + user.Mention + " niet berechten voor " + crime + ". Hij heeft de misdaad niet begaan.");
        }
        if (crimecheck == true)
        {
            string final = "";
            foreach (string s in File.ReadAllLines(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u"))
            {
                string misdaad = s.Split(';')[0];
                string straf = s.Split(';')[1];
                string vergeven = s.Split(';')[2];
                if ((misdaad == crime) && (straf != "nog geen") && (vergeven == "nvt"))
                {
                    vergeven = "ok";
                }
                final += misdaad + ";" + straf + ";" + vergeven + Environment.NewLine;
            }
            File.WriteAllText(Environment.CurrentDirectory + "/users/" + user.Discriminator.ToString() + ".u", final);
            await ReplyAsync("U heeft " + user.Mention + " vergeven voor " + crime);
        }
    }
}
