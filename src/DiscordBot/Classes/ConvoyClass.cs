/*
 * Keeps convoy requests in one static list that every handler shares, and rewrites a CSV file
 * after each change. The chat handlers in ConvoyClass split the message into arguments and check
 * the count and member name. They then add, replace, list or remove entries in
 * ConvoyListClass.ConvoyList. A new convoy takes its id from NextConvoyId, which scans the list
 * before the convoy is added. FileToConvoy loads the same file that ConvoysToFile and
 * OutputConvoyList write, one comma-separated line per convoy in list order.
 */
using Discord;
using Discord.WebSocket;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static DiscordBot.Classes.MemberListClass;
using static DiscordBot.Classes.ConvoyListClass;
using System.Linq;
using System.IO;

namespace DiscordBot.Classes
{
    /// <summary>
    /// Holds one convoy request; the static handlers below work on the shared ConvoyList, not on an
    /// instance.
    /// </summary>
    public class ConvoyClass
    {
        private int convoyId;
        private Member requestingMember;
        private string location;
        private string stockString;
        /// <summary>
        /// Weight is kept exactly as typed; nothing here parses it as a number.
        /// </summary>
        private string totalWeight;

        public int GetConvoyId { get { return convoyId; } set { convoyId = value; } }

        public Member GetRequestingMember { get { return requestingMember; } set { requestingMember = value; } }

        public string GetLocation { get { return location; } set { location = value; } }
        public string GetStockString { get { return stockString; } set { stockString = value; } }

        public string GetTotalWeight { get { return totalWeight; } set { totalWeight = value; } }
        //Constructor 1
        public ConvoyClass(Member argRequestingMember, string argLocation, string argStockString, string argTotalWeight)
        {
            // NextConvoyId scans ConvoyList as it stands, and this convoy is not in it yet, so it
            // gets the lowest free id: with ids 0, 1 and 3 taken it gets 2.
            convoyId = ConvoyListClass.NextConvoyId();
            requestingMember = argRequestingMember;
            location = argLocation;
            stockString = argStockString;
            totalWeight = argTotalWeight;
        }

        //Constructor 2
        public ConvoyClass(int argConvoyId, Member argRequestingMember, string argLocation, string argStockString, string argTotalWeight)
        {
            // Takes the id as given, for rows loaded from file and for edits that keep a convoy's
            // old id.
            convoyId = argConvoyId;
            requestingMember = argRequestingMember;
            location = argLocation;
            stockString = argStockString;
            totalWeight = argTotalWeight;
        }

        /// <summary>
        /// Expects four arguments: member name, location, stock description and weight. The file is
        /// rewritten before the reply is sent.
        /// </summary>
        public static async Task CreateConvoy(SocketMessage message, string msg)
        {
            List<string> arg = Commands.BreakArgument(msg);
            // The && short-circuits, so ValidateMemberName only reads arg[0] when there are
            // exactly four arguments.
            bool memberValidation = arg.Count == 4 && Member.ValidateMemberName(arg[0]);
            string response = "";
            if (!(arg.Count == 4) || !memberValidation)
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            Member creatingMember = Member.FindMember(arg[0]);
            ConvoyList.Add(new ConvoyClass(creatingMember, arg[1], arg[2], arg[3]));
            response += "NEW CONVOY REQUEST ADDED" + "\n" +
                        "Request made by:   " + creatingMember.AvatarName + "\n" +
                        "Location:          " + arg[1] + "\n" +
                        "Stock Description: " + arg[2] + "\n" +
                        "Weight:            " + arg[3] + "\n";
            ConvoysToFile();
            await Responses.Message(message, response);
        }

        /// <summary>
        /// Expects five arguments: convoy id, member name, location, stock and weight. The checks
        /// run in the order id, count, name, so an unknown id reports errorNoMatchId even when the
        /// count is also wrong.
        /// </summary>
        public static async Task EditConvoy(SocketMessage message, string msg)
        {
            List<string> arg = Commands.BreakArgument(msg);
            bool idValidation = false;
            bool memberValidation = arg.Count == 5 && Member.ValidateMemberName(arg[1]);
            string response = "";
            foreach (ConvoyClass convoy in ConvoyList)
            {
                // ElementAtOrDefault gives null when no argument was passed, and null equals no id
                // string, so an empty command ends at the unknown-id error.
                if (convoy.convoyId.ToString() == arg.ElementAtOrDefault(0))
                {
                    idValidation = true;
                }
            }

            if (!idValidation)
            {
                await Responses.Error(message, Responses.errorNoMatchId);
                return;
            }
            if (!(arg.Count == 5))
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            if (!memberValidation)
            {
                await Responses.Error(message, Responses.errorNoMatchName);
                return;
            }
            Member thisMember = Member.FindMember(arg[1]);
            // The edit is a replace: every entry with this id is removed and a new one is appended
            // at the end. ShowConvoy sorts by id, so the listing order is kept. int.Parse cannot
            // fail here, because arg[0] equalled some int's ToString.
            ConvoyList.RemoveAll(p => p.GetConvoyId.ToString() == arg[0]);
            ConvoyList.Add(new ConvoyClass(int.Parse(arg[0]), thisMember, arg[2], arg[3], arg[4]));
            response += "CONVOY REQUEST MODIFIED" + "\n" +
                        "Request made by:   " + thisMember.AvatarName + "\n" +
                        "Location:          " + arg[2] + "\n" +
                        "Stock Description: " + arg[3] + "\n" +
                        "Weight:            " + arg[4] + "\n";
            await Responses.Message(message, response);
            ConvoysToFile();
            return;
        }

        /// <summary>
        /// Takes no arguments. The shared ConvoyList is sorted by id and stored back before the
        /// argument check, so the sort also happens on an error reply, and later saves write
        /// convoys in id order. Weight is not shown.
        /// </summary>
        public static async Task ShowConvoy(SocketMessage message, string msg)
        {
            List<string> arg = Commands.BreakArgument(msg);
            ConvoyList = ConvoyList.OrderBy(o => o.GetConvoyId).ToList();
            if (!(arg.Count == 0))
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            string response = "CONVOY REQUEST LIST" + "\n";
            foreach (ConvoyClass convoy in ConvoyList)
            {
                // PadRight pads but never truncates, so a value longer than its column pushes the
                // later columns to the right.
                response += ("ID: " + convoy.GetConvoyId).PadRight(8) +
                            ("Requester: " + convoy.GetRequestingMember.AvatarName).PadRight(25) +
                            ("Location: " + convoy.GetLocation).PadRight(23) +
                            ("Stock: " + convoy.GetStockString).PadRight(20) + "\n";
            }
            await Responses.Message(message, response);
        }

        /// <summary>
        /// Expects one argument, the convoy id; when no convoy has that id, no reply is sent.
        /// </summary>
        public static async Task DeleteConvoy(SocketMessage message, string msg)
        {
            List<string> arg = Commands.BreakArgument(msg);
            string response = "";
            if (!(arg.Count == 1))
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            foreach (ConvoyClass convoy in ConvoyList)
            {
                if (convoy.convoyId.ToString() == arg[0])
                {
                    // Single fetches the same entry again by id; it throws unless exactly one
                    // convoy has that id.
                    ConvoyClass convoyToRemove = ConvoyList.Single(r => r.GetConvoyId.ToString() == arg[0]);
                    ConvoyList.Remove(convoyToRemove);
                    response += "Removed convoy with ID of " + convoy.GetConvoyId;
                    await Responses.Message(message, response);
                    ConvoysToFile();
                    // The loop has to end right after Remove: a foreach over a List that has
                    // changed throws InvalidOperationException on its next step.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Owns the shared convoy list and its CSV storage; the path is relative to the working
    /// directory.
    /// </summary>
    public class ConvoyListClass
    {
        public static List<ConvoyClass> ConvoyList = new List<ConvoyClass>();

        /// <summary>
        /// Returns the lowest id from 0 up that no convoy uses, or max+1 when the ids have no gap.
        /// With no convoys the max stays -1, the loop never runs and 0 is returned. Ids 0, 1, 3
        /// give 2; ids 0, 1, 2 give 3.
        /// </summary>
        public static int NextConvoyId()
        {
            int currentIdMax = -1;
            foreach (ConvoyClass convoy in ConvoyList)
            {
                if (currentIdMax < convoy.GetConvoyId)
                {
                    currentIdMax = convoy.GetConvoyId;
                }
            }
            for (int i = 0; i < currentIdMax + 1; i++)
            {
                bool matched = false;
                foreach (ConvoyClass checkConvoy in ConvoyList)
                {
                    if (checkConvoy.GetConvoyId == i)
                    {
                        matched = true;
                    }
                }
                if (!matched)
                {
                    return i;
                }
            }
            return currentIdMax + 1;
        }

        /// <summary>
        /// Each line must hold id, avatar name, location, stock and weight, split on plain commas
        /// with no quoting. Rows are appended to ConvoyList without clearing it, so existing
        /// entries stay alongside the loaded ones.
        /// </summary>
        public static void FileToConvoy()
        {
            using (StreamReader file = new StreamReader("../../" + @"/Resources/convoylist.csv"))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                {
                    string[] pieces = line.Split(',');
                    Member convoyMember = Member.FindMember(pieces[1]);
                    // int.Parse throws on a first field that is not a whole number, which stops
                    // the rest of the load.
                    ConvoyList.Add(new ConvoyClass(int.Parse(pieces[0]), convoyMember, pieces[2], pieces[3], pieces[4]));
                }
            }
            return;
        }

        /// <summary>
        /// Writes the five fields in the order FileToConvoy reads them; the file is emptied first
        /// and then rewritten in list order.
        /// </summary>
        public static void ConvoysToFile()
        {
            System.IO.File.WriteAllText("../../" + @"/Resources/convoylist.csv", string.Empty);
            using (StreamWriter writer = new StreamWriter("../../" + @"/Resources/convoylist.csv"))
            {
                foreach (ConvoyClass convoy in ConvoyList)
                {
                    writer.WriteLine(convoy.GetConvoyId + "," + convoy.GetRequestingMember.AvatarName + "," + convoy.GetLocation + "," + convoy.GetStockString + "," + convoy.GetTotalWeight);

                }
            }
            return;
        }

        /// <summary>
        /// Same format as ConvoysToFile, but the whole text is built in memory and written in one
        /// Write call.
        /// </summary>
        public static void OutputConvoyList()
        {
            System.IO.File.WriteAllText("../../" + @"/Resources/convoylist.csv", string.Empty);
            string writer = "";
            foreach (ConvoyClass convoy in ConvoyList)
            {
                writer += convoy.GetConvoyId.ToString() + "," + convoy.GetRequestingMember.AvatarName + "," + convoy.GetLocation + "," + convoy.GetStockString + "," + convoy.GetTotalWeight + Environment.NewLine;
            }
            using (StreamWriter file = new StreamWriter("../../" + @"/Resources/convoylist.csv"))
            {
                file.Write(writer);
            }
            return;
        }
    }
}
