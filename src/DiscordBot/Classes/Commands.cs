/*
 * Handles the chat commands for a roster of guild members. Each public static handler takes the
 * incoming SocketMessage and the raw command text, and splits the text with BreakArgument, which
 * drops the leading command word. It then checks the argument count and answers through Responses.
 * Member data lives in the shared static MemberList, which the create, delete and edit handlers
 * change in place and then save by calling MemberListClass.MembersToFile. Several handlers read
 * Member's properties by reflection, and their skip counts and indices assume GetProperties
 * returns those properties in one fixed order. Commands instances only pair a command keyword with
 * its help text for the help menus.
 */
using Discord.WebSocket;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace DiscordBot.Classes
{
    /// <summary>
    /// Instances only carry a keyword and its help text for the menus below; every handler is
    /// static and works on the shared lists.
    /// </summary>
    public class Commands
    {
        #region HELPER COMMANDS
        /// <summary>
        /// Keyword the help entry belongs to; it is set once in the constructor and exposed
        /// read-only through CommandInput.
        /// </summary>
        private string commandInput;
        /// <summary>
        /// Help text that Help prints for this entry; it often repeats the keyword and usage inside
        /// the text itself.
        /// </summary>
        private string commandDetails;
        #endregion

        #region COMMANDS

        /// <summary>
        /// Command keywords, used as the key of each help entry in the lists below.
        /// </summary>
        public const string HELP = "!help";
        public const string EVENTINFO = "!eventinfo";
        public const string SKILLS = "!showskills";
        public const string INFO = "!info";
        public const string CREATEUSER = "!createuser";
        public const string DELETEUSER = "!deleteuser";
        public const string EDITUSER = "!edituser";
        public const string LIST = "!list";
        public const string ROLES = "!roles";
        public const string EVENTS = "!events";
        public const string NEWEVENT = "!newevent";
        public const string DELETEEVENT = "!deleteevent";
        public const string JOINEVENT = "!joinevent"; 
        public const string LEAVEEVENT = "!leaveevent";
        public const string EVENTACCEPT = "!eventaccept";
        public const string CONVOY = "!convoy";
        public const string CREATECONVOY = "!createconvoy";
        public const string DELETECONVOY = "!deleteconvoy";
        public const string EDITCONVOY = "!editconvoy";
        #endregion

        public Commands(string command, string details)
        {
            commandInput = command;
            commandDetails = details;
        }

        public string CommandInput { get => commandInput; }
        /// <summary>
        /// Unlike CommandInput, this has a setter, so an entry's help text can be replaced after
        /// construction.
        /// </summary>
        public string CommandDetails { get => commandDetails; set => commandDetails = value; }

        /// <summary>
        /// Holds the reference that MemberListClass.MemberList had when Commands was first
        /// initialized, so adding or removing members here changes that same list object; if
        /// MemberListClass later assigns a new list, this field still points at the old one.
        /// </summary>
        public static List<Member> MemberList = MemberListClass.MemberList;

        /// <summary>
        /// Captured the same way as MemberList: it shares the list object MemberListClass held when
        /// Commands was first initialized.
        /// </summary>
        public static List<ConvoyClass> ConvoyList = ConvoyListClass.ConvoyList;

        /// <summary>
        /// Printed by "!help events"; Help uses only each entry's details text, in list order, one
        /// entry per line.
        /// </summary>
        public static IReadOnlyList<Commands> EventHelpList = new List<Commands>()
        {
            new Commands(EVENTS, "\n!events"),
            new Commands(EVENTINFO, "!eventinfo [eventid] \n"),
            new Commands(NEWEVENT, "!newevent [EventType] [Details] [Location] [Max Players] [Time] [name]"),
            new Commands(DELETEEVENT, "!deleteevent [EventNumber]\n"),
            new Commands(JOINEVENT, "!joinevent [name] [eventid]"),
            new Commands(LEAVEEVENT, "!leaveevent [name] [eventid]"),
            new Commands(EVENTACCEPT, "!eventaccept [memberid] [eventid]\n ")
        };

        /// <summary>
        /// Printed by "!help user".
        /// </summary>
        public static IReadOnlyList<Commands> MembersHelpList = new List<Commands>()
        {
            new Commands(CREATEUSER, "CREATE USER\n!createuser [Name] [Role] [Timezone] : Creates a new user\n"),
            new Commands(DELETEUSER, "DELETE USER\n!deleteuser [Name] : Deletes specified user.\n"),
            new Commands(EDITUSER, "EDIT USER\n!edituser [Name] [Property] [Value]: Change the details for a users property\nProperies include: Guild - Class\n ")
        };

        /// <summary>
        /// Printed by a bare "!help"; the three HELP entries share one key and differ only in their
        /// text.
        /// </summary>
        public static IReadOnlyList<Commands> CommandList = new List<Commands>()
        {
            new Commands(HELP, "!help events  : More info on event related commands"),
            new Commands(HELP, "!help user : More info on user related commands\n"),
            new Commands(HELP, "!help convoy : More info on convoy related commands\n"),
            new Commands(SKILLS, "!help skills : Displays all settable skills for a character"),
            new Commands(INFO, "INFO\n!info : Shows basic details of all members\n!info [Name] : Shows basic details of a specific member\n"),
            new Commands(LIST, "LIST USER SKILLS \n!list [Jobname] [Tier] : Shows all users of the specified job\n ")
        };

        /// <summary>
        /// Printed by "!help convoy".
        /// </summary>
        public static IReadOnlyList<Commands> ConvoyHelpList = new List<Commands>()
        {
           new Commands(CREATECONVOY, "!createconvoy [Name] [Location] [Stock Description] [Total Weight]   : Creates a Convoy request"),
           new Commands(DELETECONVOY, "!deleteconvoy [Id]  : Deletes a Convoy request"),
           new Commands(EDITCONVOY, "!editconvoy [Id] [Name] [Location] [Stock Description] [Total Weight] : Edits a Convoy request")
        };

        #region COMMAND FUNCTIONS

        /// <summary>
        /// Returns a list of all the commands with their details
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static async Task Help(SocketMessage message, String msg)
        {
           // The command word is dropped, so "!help events" gives ["events"] and a bare "!help"
           // gives an empty list.
           List<String> arg = BreakArgument(msg);
            string helpMessage = "";

            // Two or more words after the command are rejected before any menu is built.
            if (arg.Count > 1)
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            if (arg.Count == 0)
            {
                helpMessage += "HELP MENU\n";
                foreach (Commands command in CommandList)
                {
                    helpMessage = helpMessage + command.commandDetails + "\n";
                }
                helpMessage += "\n";
                await Responses.Message(message, helpMessage);
                return;
            }
            // Menu names are matched exactly and case-sensitively, so "Events" falls through to
            // the syntax error at the end.
            if (arg.Count == 1)
            {
                if (arg[0] == "events")
                {
                    helpMessage += "EVENT HELP MENU\n";
                    foreach (Commands command in EventHelpList)
                    {
                        helpMessage = helpMessage + command.commandDetails + "\n";
                    }
                    helpMessage += "\n";
                    await Responses.Message(message, helpMessage);
                    return;
                }
                if (arg[0] == "user")
                {
                    helpMessage += "USER HELP MENU\n";
                    foreach (Commands command in MembersHelpList)
                    {
                        helpMessage = helpMessage + command.commandDetails + "\n";
                    }
                    helpMessage += "\n";
                    await Responses.Message(message, helpMessage);
                    return;
                }
                if (arg[0] == "convoy")
                {
                    helpMessage += "CONVOY HELP MENU\n";
                    foreach (Commands command in ConvoyHelpList)
                    {
                        helpMessage = helpMessage + command.commandDetails + "\n";
                    }
                    helpMessage += "\n";
                    await Responses.Message(message, helpMessage);
                    return;
                }
                if (arg[0] == "skills")
                {
                    // Skills builds and sends its own message, so this branch adds no menu header.
                    await Skills(message);
                    return;
                }
                // Reached for any single word that names no menu.
                await Responses.Error(message, Responses.errorSyntax);                
            }
            
            }
        public static async Task Skills(SocketMessage message)
        {
            // The settable names come from Member's public properties at run time, not from a
            // fixed list.
            PropertyInfo[] memberProperties = typeof(Member).GetProperties();

            //Skips the first 4 fields
            string skillMessage = "LIST OF PROPERTIES YOU CAN SET FOR A CHARACTER\n";
            // Counts names on the current row; it is checked before each name is added, so a
            // newline goes before the 4th, 7th and later names, giving three per row.
            int counter = 0;
            // Skip(4) leaves out the first four properties that reflection returns, which are not
            // offered as settable skills.
            foreach (PropertyInfo property in memberProperties.Skip(4))
            {
                if (counter >= 3)
                {
                    skillMessage += "\n";
                    counter = 0;
                }

                // PadRight(25) makes fixed-width columns; a name of 25 characters or more is not
                // cut and shifts the rest of its row.
                skillMessage += property.Name.PadRight(25);
                counter++;
            }
            await Responses.Message(message, skillMessage);
        }

        /// <summary>
        /// Returns the Member or list of members to chat
        /// </summary>
        /// <param name="message"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public static async Task CheckMembers(SocketMessage message, String arguments)
        {
            List<String> arg = BreakArgument(arguments);
            // Used only in the single-member view, to find the crafting skills by position.
            PropertyInfo[] memberProperties = typeof(Member).GetProperties();
            
            // Both are only touched for the one matching member, because that branch returns after
            // sending.
            bool hasCraft = false;
            int counter = 0;

            // Two or more words are answered with errorNoCommand rather than the syntax error the
            // other handlers use.
            if (arg.Count > 1)
            {
                await Responses.Message(message, Responses.errorNoCommand);
            }
            else if (arg.Count == 0)
            {
                // With no argument, a header plus one row per member is sent, with name, guild and
                // weapon each padded to 20; an empty roster sends only the header.
                string response = "NAME".PadRight(20) + "GUILD".PadRight(20) +
                    "WEAPON".PadRight(20) + "\n";

                for (int i = 0; i < MemberList.Count; i++)
                {
                    string line = MemberList[i].AvatarName.PadRight(20) +
                        MemberList[i].Guild.ToString().PadRight(20) +
                        (MemberList[i].Weapon).ToString().PadRight(20) + "\n";
                   
                    response += line;
                }
                await Responses.Message(message, response);
            }
            else if (arg.Count == 1)
            {
                foreach (Member user in MemberList)
                {
                    // Names compare exactly and case-sensitively; the first match is shown and the
                    // method returns.
                    if (user.AvatarName == arg[0])
                    {
                        string response;

                        // Label and value pairs are padded to 28 characters, two per line.
                        // Timezone is printed after a "UTC" prefix, so a stored "+2" shows as
                        // "UTC+2".
                        response = ("Name: " + user.AvatarName).PadRight(28) +
                                   ("Timezone: UTC" + user.Timezone).PadRight(28) + "\n" +
                                   ("Weapon: " + user.Weapon).PadRight(28) +
                                   ("Role: " + user.Role).PadRight(28) + "\n" +
                                   ("Guild: " + user.Guild).PadRight(28) +
                                   ("Country: " + user.Country).PadRight(28) +
                            "\n\nEQUIPMENT\n" +
                                  ("Weapon: " + user.Weapon).PadRight(28) +
                                   ("Head: " + user.HeadEquipment).PadRight(28) + "\n" +
                                   ("Chest: " + user.ChestEquipment).PadRight(28) +
                                   ("Boots: " + user.BootsEquipment).PadRight(28) +
                            "\n\nGATHERING \n" +
                                   ("Mining:      " + user.Mining).PadRight(28) +
                                   ("Quarrying:  " + user.Quarrying).PadRight(28) + "\n" +
                                   ("Skinning:    " + user.Skinning).PadRight(28) +
                                   ("Fiber:      " + user.Fiber).PadRight(28) + "\n" +
                                   ("LumberJack:  " + user.Lumber).PadRight(28) +
                            "\n\nREFINING \n" +
                                   ("Smelting:    " + user.Smelting).PadRight(28) +
                                   ("Cutting:    " + user.Cutting).PadRight(28) + "\n" +
                                   ("Tanning:     " + user.Tanning).PadRight(28) +
                                   ("Weaving:    " + user.Weaving).PadRight(28) + "\n" +
                                   ("Planing:     " + user.Planing).PadRight(28) +
                            "\n\nCRAFTING \n";
                        
                        // The crafting section starts at reflection position 14 and stops at the
                        // first property named Role. The crafting skills must therefore sit
                        // between those positions.
                        foreach (PropertyInfo property in memberProperties.Skip(14))
                        {
                            // The row check runs before each property, so after two shown skills
                            // the next one starts a new line; skipped properties do not advance
                            // the counter.
                            if (counter >= 2)
                            {
                                response += "\n";
                                counter = 0;
                            }
                            if (property.Name == "Role")
                            {
                                break;
                            }
                            // Only values above 3 are listed: a value of 4 is shown and 3 is not.
                            // The boxed value is unboxed as int, so every property in this range
                            // must hold an int or an int-based enum, or the cast throws.
                            if ((int)property.GetValue(user) > 3)
                            {
                                hasCraft = true;
                                // The name and colon are padded to 23, then the whole cell to 37,
                                // so two cells fit on a line.
                                response += ((property.Name + ":").PadRight(23) +
                                            property.GetValue(user).ToString()).PadRight(37);
                                counter++;
                            }
                        }
                        // When no skill passed the filter, this fixed notice stands in for the
                        // section.
                        if (!hasCraft)
                        {
                            response += "NO CRAFT SET OR OVER JOURNEYMAN";
                        }
                        response += "\n ";
                        await Responses.Message(message, response);
                        return;
                    }
                }
                // Reached only when no AvatarName equals the argument.
                await Responses.Message(message, "Username or Guildname not found");
            }
        }

        /// <summary>
        /// Creates a new user from the discord bot and outputs to a file.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static async Task CreateUser(SocketMessage message, string msg)
        {
            List<String> arg = BreakArgument(msg);

            // The duplicate check runs before the argument count check, so an existing name with
            // too few arguments still answers "User Exists". ElementAtOrDefault gives null on an
            // empty list, so an empty command does not throw here.
            foreach (Member member in MemberList)
            {
                if (member.AvatarName == arg.ElementAtOrDefault(0))
                {
                    await Responses.Message(message, "User Exists");
                    return;
                }
            }
            // Exactly three words are needed: name, role and timezone, in the order the help text
            // gives.
            if (arg.Count == 3 && arg[1] != null && arg[2] != null)
            {
                // The constructor receives name, role and timezone in that order.
                Member newMember = new Member(arg[0], arg[1], arg[2]);
                MemberList.Add(newMember);
                // Saved once right after adding, and again after SetBaseTiers and the reply, so
                // the last write reflects the member as SetBaseTiers leaves it.
                MemberListClass.MembersToFile();

                // The reply is built before SetBaseTiers runs, so it shows Role and Timezone as
                // the constructor set them.
                string namesReply = "Created Member\nName: " + arg[0] + "\nRole: " +
                newMember.Role + "\nTimezone" + newMember.Timezone;

                Member.SetBaseTiers(newMember);
                await Responses.Message(message, namesReply);
                MemberListClass.MembersToFile();
                return;
            }
            await Responses.Error(message, Responses.errorSyntax);
        }
        /// <summary>
        /// Deletes a user from the discord bot and removes them from the saved info file.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public static async Task DeleteUser(SocketMessage message, string arguments)
        {
            // Used only for the wrong-count reply; a missing name gets its own text below.
            string error = "Error: Incorrect syntax or number of arguments.";
            List<String> arg = BreakArgument(arguments);
            bool userDeleted = false;

            if (arg.Count != 1)
            {
                await Responses.Message(message, error);
                return;
            }
            // Only the first member with the name is removed. Breaking right after RemoveAt keeps
            // the loop from reading indices shifted by the removal.
            for (int i = 0; i < MemberList.Count; i++)
            {
                if (arg[0] == MemberList[i].AvatarName)
                {
                    //delete the member from the list
                    MemberList.RemoveAt(i);
                    await Responses.Message(message, "Deleted");
                    userDeleted = true;
                    // The file is rewritten only when a member was actually removed.
                    MemberListClass.MembersToFile();
                    break;

                }

            }
            //if no user of that name then output info about the error
            if (!userDeleted)
            {

                await Responses.Message(message, "No user exists");
            }
        }

        /// <summary>
        /// Allows for a search of a member by class or weapon
        /// </summary>
        /// <param name="message"></param>
        /// <param name="arguments"></param>
        public static async Task FindClass(SocketMessage message, string arguments)
        {
            string response = "";
            List<String> arg = BreakArgument(arguments);

            if (arg.Count != 1)
            {
                await Responses.Message(message, Responses.errorSyntax);
                return;
            }
            for (int i = 0; i < MemberList.Count; i++)
            {
                // The argument is compared with the enum names of MainClass and Weapon, exactly
                // and case-sensitively; a member is listed if either one matches.
                if (arg[0] == MemberList[i].MainClass.ToString() ||
                    arg[0] == MemberList[i].Weapon.ToString())
                {
                    string line = MemberList[i].AvatarName + " : " + MemberList[i].MainClass.ToString() +
                    " : " + MemberList[i].Weapon.ToString() + " \n";
                    response += line;
                }
            }
            // An empty response means no member matched, because every match appends a non-empty
            // line.
            if (response == "")
            {
                await Responses.Message(message, Responses.errorNoMatchName);
            }
            else
            {
                await Responses.Message(message, response);
            }
        }

        /// <summary>
        /// Edits one property of a named member, where arg[0] is the name, arg[1] the property and
        /// arg[2] the new value. Named properties have explicit branches, and tier skills are set
        /// by reflection through stringMatch.
        /// </summary>
        public static async Task UpdateDetails(SocketMessage message, string arguments)
        {
            
            List<String> arg = BreakArgument(arguments);
            bool verified = false;


            // Each entry's position must equal its property's position in
            // typeof(Member).GetProperties(), because the index found here is reused as
            // properties[j]. The null entry only holds a position.
            List<String> stringMatch = new List<String>
            {
                "Name", "Guild",null, "Weapon",
                "Mining","Fiber", "LumberJack", "Skinning",
                "Quarrying", "Smelting", "Weaving", "Planing",
                "Tanning", "Cutting", "CraftHolyStaff", "CraftNatureStaff",
                "CraftFrostStaff", "CraftFireStaff", "CraftCursedStaff", "CraftArcaneStaff",
                "CraftClothHelm", "CraftClothArmour", "CraftClothBoots", "CraftLeatherHelm",
                "CraftLeatherArmour", "CraftLeatherBoots", "CraftPlateHelm", "CraftPlateArmour",
                "CraftPlateBoots", "CraftTome", "CraftCape", "CraftBag",
                "CraftDemolitionHammer", "CraftToolSickle", "CraftToolAxe", "CraftToolPick",
                "CraftToolKnife", "CraftToolHammer", "Alchemist", "Chef",
                "CraftTorch", "CraftQuarterstaff", "CraftDagger", "CraftSpear",
                "CraftBow", "CraftShield", "CraftCrossbow", "CraftHammer",
                "CraftMace", "CraftBattleaxe", "CraftSword", "Timezone",
                "Country"
            };

            // Exactly three words are needed; a value containing spaces would split into more and
            // be rejected.
            if (arg.Count != 3)
            {
                await Responses.Message(message, Responses.errorSyntax);
                return;
            }

            // The loop does not stop at a match unless a branch returns. After a syntax error it
            // keeps going, and a later member with the same name is handled too.
            for (int i = 0; i < MemberList.Count; i++)
            {
                if (MemberList[i].AvatarName == arg[0])
                {
                    if (arg[1] == "Name")
                    {
                        MemberList[i].AvatarName = arg[2];
                        await Responses.Message(message, "Avatar Name changed to: " + arg[2]);
                        MemberListClass.MembersToFile();
                        return;
                    }
                    if (arg[1] == "Build")
                    {
                        MemberList[i].Build = arg[2];
                        await Responses.Message(message, "Build is set to: " + arg[2]);
                        MemberListClass.MembersToFile();
                        return;
                    }
                    if (arg[1] == "Role")
                    {
                        MemberList[i].Role = arg[2];
                        await Responses.Message(message, "Role is set to: " + arg[2]);
                        MemberListClass.MembersToFile();
                        return;
                    }
                    if (arg[1] == "Head")
                    {
                        MemberList[i].HeadEquipment = arg[2];
                        await Responses.Message(message, "Head is set to: " + arg[2]);
                        MemberListClass.MembersToFile();
                        return;
                    }
                    if (arg[1] == "Chest")
                    {
                        MemberList[i].ChestEquipment = arg[2];
                        await Responses.Message(message, "Chest is set to: " + arg[2]);
                        MemberListClass.MembersToFile();
                        return;
                    }
                    if (arg[1] == "Boots")
                    {
                        MemberList[i].BootsEquipment = arg[2];
                        MemberListClass.MembersToFile();
                        await Responses.Message(message, "Boots are set to: " + arg[2]); return;
                    }
                    if (arg[1] == "Guild")
                    {
                        // EnumGuildVerifier runs first, so Enum.Parse only sees text matching a
                        // defined guildType value.
                        verified = EnumGuildVerifier(arg[2]);
                        if (verified)
                        {
                            verified = false;
                            MemberList[i].Guild = (guildType)Enum.Parse(typeof(guildType), arg[2]);
                            MemberListClass.MembersToFile();
                            await Responses.Message(message, arg[0] + "'s guild changed to: " + arg[2]);
                            return;
                        }
                        await Responses.Message(message, arg[0] + "Not a valid Guild" + arg[2]);
                        return;
                       
                    }
                    // A weapon name that fails EnumSubClassVerifier falls through. No later branch
                    // matches "Weapon", because the reflection loop starts past its index 3, so
                    // the user gets the syntax error.
                    if (arg[1] == "Weapon")
                    {
                        verified = EnumSubClassVerifier(arg[2]);
                        if (verified)
                        {
                            verified = false;
                            MemberList[i].Weapon = (weaponType)Enum.Parse(typeof(weaponType), arg[2]);
                            // MainClass comes from the weapon's numeric value by integer division
                            // by 10: a weapon worth 23 gives "2", which Enum.Parse reads as
                            // mainClassType value 2. This assumes weapon values are grouped in
                            // tens per main class.
                            MemberList[i].MainClass = (mainClassType)Enum.Parse(typeof(mainClassType), ((int)MemberList[i].Weapon / 10).ToString());
                            MemberListClass.MembersToFile();
                            await Responses.Message(message, arg[0] + "'s subclass is now " + arg[2]);
                            return;
                        }

                    }
                    if (arg[1] == "Timezone")
                    {
                        MemberList[i].Timezone = arg[2];
                        MemberListClass.MembersToFile();
                        await Responses.Message(message, "Timezone is now set as UTC" + arg[2]);
                        return;
                    }
                    if (arg[1] == "Country")
                    {
                        MemberList[i].Country = arg[2];
                        MemberListClass.MembersToFile();
                        await Responses.Message(message, "Country is now set as " + arg[2]);
                        return;
                    }
                    // Starting at 4 skips Name, Guild, the placeholder and Weapon. Timezone and
                    // Country were already handled above, so only the tier skills can match here.
                    for (int j = 4; j < stringMatch.Count; j++)
                    {
                        if (arg[1] == stringMatch[j])
                        {
                            PropertyInfo[] properties = typeof(Member).GetProperties();

                            // The value is parsed as a tier. A numeric string such as "3" is
                            // accepted, but an unknown name makes Enum.Parse throw, which leaves
                            // the method with no reply and no save.
                            properties[j].SetValue(MemberList[i], (tier)Enum.Parse(typeof(tier), arg[2]));
                            MemberListClass.MembersToFile();
                            await Responses.Message(message, arg[0] + "'s " + stringMatch[j] + " tier is now set at "
                                + properties[j].GetValue(MemberList[i]), ".");
                            return;
                        }
                    }
                    await Responses.Error(message, Responses.errorSyntax);
                }
            }
            // Reached when no branch returned, either because no member has the name or only
            // syntax errors occurred; the file is rewritten anyway.
            MemberListClass.MembersToFile();
        }
        /// <summary>
        /// Shows skills lists for all members with set boundaries
        /// </summary>
        /// <param name="message"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public static async Task ShowSkills(SocketMessage message, string arguments)
        {
            List<String> arg = BreakArgument(arguments);
            bool validProperty = false;
            PropertyInfo confirmedProperty = null;
            string response = "\n";

            // Exactly two words are needed: a property name, then the lowest tier to list.
            if (arg.Count != 2)
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            // The same Skip(4) as Skills, so only names that Skills lists are accepted, matched
            // case-sensitively.
            foreach (PropertyInfo property in typeof(Member).GetProperties().Skip(4))
            {
                if (property.Name == arg[0])
                {
                    confirmedProperty = property;
                    validProperty = true;
                    break;
                }
            }
            if (!validProperty)
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            response += "NAME".PadRight(20) + confirmedProperty.Name.ToUpper().PadRight(20) + "\n";
            
                foreach (Member member in MemberList)
                {
                    // Values compare as integers. The threshold goes through Enum.Parse, so "2"
                    // lists every member at value 2 or higher, while an unknown tier name throws.
                    if ((int)member.GetType().GetProperty(confirmedProperty.Name).GetValue(member, null) >= (int)Enum.Parse(typeof(tier), arg[1]))
                    {
                        response += member.AvatarName.PadRight(20) + confirmedProperty.GetValue(member) + "\n";
                    }
                }
            
            // When nobody reaches the threshold, only the header line is sent.
            await Responses.Message(message, response);
        }   

        #endregion

        #region HELPER FUNCTIONS
        /// <summary>
        /// Verifies a string to the enum tier
        /// </summary>
        /// <param name="verString"></param>
        /// <returns></returns>
        public static bool EnumTierVerifier(string verString)
        {

            // Enum.TryParse also accepts numeric text for values the enum does not define.
            // Comparing the result with each defined value keeps only text that names or numbers a
            // defined tier.
            foreach (tier enumType in Enum.GetValues(typeof(tier)))
            {
                if (Enum.TryParse(verString, out tier parsed) && enumType == parsed) return true;
            }
            return false;
        }
        /// <summary>
        /// Verifies a string to the enum guild type
        /// </summary>
        /// <param name="verString"></param>
        /// <returns></returns>
        public static bool EnumGuildVerifier(string verString)
        {

            // Same check as EnumTierVerifier for guildType, so "1" passes if 1 is a defined guild
            // value.
            foreach (guildType enumType in Enum.GetValues(typeof(guildType)))
            {
                if (Enum.TryParse(verString, out guildType parsed) && enumType == parsed) return true;
            }
            return false;
        }

        /// <summary>
        /// Verifies a string to the enum guild sub class type
        /// </summary>
        /// <param name="verString"></param>
        /// <returns></returns>
        public static bool EnumSubClassVerifier(string verString)
        {
            // Only enum names are compared, so numeric text is rejected and the case must match
            // exactly.
            foreach (weaponType enumType in Enum.GetValues(typeof(weaponType)))
            {
                if (enumType.ToString() == verString) return true;
            }
            return false;
        }
        /// <summary>
        /// Removed the command part of the string and converts the rest of the string to a list
        /// Function also removes extra spaces.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static List<String> BreakArgument(String msg)
        {
            List<String> stringList = new List<string>();
            // The trailing space means the last word also ends in a space, so the second IndexOf
            // can find its end.
            var stringToTest = msg + " ";
            try
            {
                // Each pass takes the word after the first space and then cuts it out. When only
                // the command word is left, as in "!help ", the second IndexOf returns -1 and
                // Substring gets a negative length and throws. The catch then returns the words
                // gathered, so the command word is never added. Null or empty input becomes " "
                // and the loop never runs.
                while (stringToTest.Length > 1)
                {
                    int firstCharacter = stringToTest.IndexOf(' ');
                    int endCharacter = stringToTest.IndexOf(' ', firstCharacter + 1);
                    // For "!help user " the first space is at 5 and the next at 10, so
                    // Substring(6, 4) adds "user". Two spaces in a row add an empty string as an
                    // argument.
                    stringList.Add(stringToTest.Substring(firstCharacter + 1, endCharacter - firstCharacter - 1));

                    // Removes the first whitespace character and the non-space run after it, which
                    // is the word just taken with its leading space, so "!help user " becomes
                    // "!help ".
                    Regex re = new Regex(@"\s(\S*)");
                    stringToTest = re.Replace(stringToTest, "", 1);
                }
                return stringList;
            }
            catch
            {
                return stringList;
            }
        }
        #endregion
    }
}
