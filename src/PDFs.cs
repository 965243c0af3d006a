/*
 * Replies to the "Grondwet" command with a fixed link to the constitution document; it takes no
 * arguments and keeps no state.
 */
using System;
using System.Threading.Tasks;
using Discord;
using Discord.Commands;

public class PDFs : ModuleBase<SocketCommandContext>
{
    [Command("Grondwet"), Summary("Gives a link to the Constitution")]
    public async Task Grondwet()
    {
        await ReplyAsync("https://drive.google.com/open?id=CONSTITUTION_DOCUMENT_ID");
    }
}
