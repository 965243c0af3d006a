/*
 * Declares Guild, a class with no state and an empty constructor.
 */
using Discord.WebSocket;
using static DiscordBot.Classes.MemberListClass;
using static DiscordBot.Classes.Commands;

namespace DiscordBot.Classes
{
    internal class Guild
    {
        public Guild()
        { 
            
        }
        
    }
}
