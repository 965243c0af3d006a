/*
 * Sends bot replies to the channel the incoming message came from, wrapping the text in triple
 * backticks so Discord shows it as a monospaced code block, and holds the fixed error texts that
 * callers pass to Error.
 */
using System;
using Discord;
using Discord.WebSocket;
using System.Threading.Tasks;

namespace DiscordBot.Classes
{
    class Responses
    {
        public async static Task Message(SocketMessage message, string text1, string text2 = null)
        {
            await message.Channel.SendMessageAsync("```" + text1 + "```");
        }

        public async static Task Error(SocketMessage message, string error)
        {
            await message.Channel.SendMessageAsync("```" + error + "```");
        }
        #region Misc Error Responses
        /// <summary>
        /// These are public static fields, not constants, so any code can reassign them;
        /// Member.Roles sends errorSyntax when given more than one argument.
        /// </summary>
        public static string errorSyntax = "There is an error in the syntax";
        public static string errorNoCommand = "No such command exists";
        public static string errorDuplicate = "Member of that name is already signed to that event";
        public static string errorNoMatchName = "No name matches your request";
        public static string errorNoMatchGuild = "No guild matches found";
        public static string errorNoMatchId = "No matching ID found";
        #endregion Misc Error Responses
    }
}
