/*
 * Schedules events and tracks which members have joined each one and which have been accepted, all
 * in static lists saved to three CSV files. Event handlers parse chat arguments, create or delete
 * entries in EventListClass.EventList and format listings. EventMembers handlers move member–event
 * pairs from EventMembersList to AcceptedMembersList and back. Deleting an event clears its pairs
 * from both lists first. FileToEvents must run after the member list is filled and before the two
 * pair loaders, because each loader resolves names or ids against lists already in memory. Every
 * change rewrites the affected file in full.
 */
using Discord;
using Discord.WebSocket;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static DiscordBot.Classes.Commands;
using System.IO;

namespace DiscordBot.Classes
{
    /// <summary>
    /// Shared event list, id lookup and CSV storage for events.
    /// </summary>
    internal class EventListClass
    {
        public static List<Event> EventList = new List<Event>();

        /// <summary>
        /// Compares eventName with each event's id as text, so "3" finds the event with id 3;
        /// returns null when no id matches.
        /// </summary>
        public static Event ReturnEvent(string eventName)
        {
            foreach (Event matchEvent in EventList)
            {
                if (eventName == matchEvent.CreatedEventId.ToString())
                {
                    return matchEvent;
                }
            }
            return null;
        }

        /// <summary>
        /// Each line holds seven fields: id, type, info, location, max players, start time and
        /// leader avatar name. Enum.Parse accepts either the type's name or its number. List.Find
        /// returns null when no avatar matches, so MemberList must be loaded before this runs. Rows
        /// are appended without clearing EventList.
        /// </summary>
        public static void FileToEvents()
        {
            using (StreamReader file = new StreamReader("../../" + @"/Resources/eventlist.csv"))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                {
                    string[] values = line.Split(',');
                    EventList.Add(new Event(int.Parse(values[0]),
                        (eventType)Enum.Parse(typeof(eventType), values[1]),
                        values[2],
                        values[3],
                        int.Parse(values[4]),
                        values[5],
                        MemberListClass.MemberList.Find(x => x.AvatarName == values[6])));
                }
            }
                return;
        }

        /// <summary>
        /// Writes the seven fields in the order FileToEvents reads them, with the type written as
        /// its enum name.
        /// </summary>
        public static void EventsToFile()
        {
            System.IO.File.WriteAllText("../../" + @"/Resources/eventlist.csv", string.Empty);
            using (StreamWriter file = new StreamWriter("../../" + @"/Resources/eventlist.csv"))
            {
                for (int i = 0; i < EventList.Count; i++)
                {
                    file.WriteLine(EventList[i].CreatedEventId + 
                        "," + EventList[i].CreatedEvent.ToString() +
                        "," + EventList[i].GetEventInfo +
                        "," + EventList[i].GetLocation +
                        "," + EventList[i].MaxPlayers +
                        "," + EventList[i].StartTime +
                        "," + EventList[i].LeadMember.AvatarName);
                }
            }
            return;
        }

        /// <summary>
        /// Same layout, but the type is written as its integer value. FileToEvents reads both
        /// forms, because Enum.Parse accepts a numeric string as well as a name.
        /// </summary>
        public static void OutputEventList()
        {
            System.IO.File.WriteAllText("../../" + @"/Resources/eventlist.csv", string.Empty);
            string file = "";
            for (int i = 0; i < EventList.Count; i++)
            {
                file += (EventList[i].CreatedEventId + 
                    "," + Convert.ToInt32(EventList[i].CreatedEvent) +
                    "," + EventList[i].GetEventInfo +
                    "," + EventList[i].GetLocation +
                    "," + EventList[i].MaxPlayers +
                    "," + EventList[i].StartTime +
                    "," + EventList[i].LeadMember.AvatarName + Environment.NewLine);
            }
            using (StreamWriter writer = new StreamWriter("../../" + @"/Resources/eventlist.csv"))
            {
                writer.Write(file);
            }
            return;
        }
    }

    /// <summary>
    /// One scheduled event. The handlers below are static and work on EventListClass.EventList.
    /// </summary>
    public class Event
    {
        private int eventId;
        private eventType createdEvent;
        private string eventInfo;
        private string location;
        private int maxPlayers;
        private string startTime;
        private Member leadMember;

        public int CreatedEventId { get { return eventId; } set { eventId = value; } }
        public eventType CreatedEvent { get { return createdEvent; } set { createdEvent = value; } }

        public string GetEventInfo { get { return eventInfo; } set { eventInfo = value; } }

        public string GetLocation { get { return location; } set { location = value; } }

        public int MaxPlayers { get { return maxPlayers; } set { maxPlayers = value; } }

        public string StartTime { get { return startTime; } set { startTime = value; } }

        public Member LeadMember { get { return leadMember; } set { leadMember = value; } }

        //Constructor 1
        public Event(eventType createdEventType, string createdLocation, int createdMaxPlayers, string createdStartTime, Member createdLeadMember)
        {
            // NextEventId reads EventList before this event is added, so the id it picks is not
            // taken by this event.
            eventId = NextEventId();
            createdEvent = createdEventType;
            // Events created from chat start with empty info; only the loading constructor fills
            // it.
            eventInfo = "";
            location = createdLocation;
            maxPlayers = createdMaxPlayers;
            startTime = createdStartTime;
            leadMember = createdLeadMember;
        }

        /// <summary>
        /// Rebuilds an event from its saved fields and keeps the stored id.
        /// </summary>
        public Event(int createdEventId, eventType createdEventType, string createdEventInfo, string createdLocation, int createdMaxPlayers, string createdStartTime, Member createdLeadMember)
        { 
            eventId = createdEventId;
            createdEvent = createdEventType;
            eventInfo = createdEventInfo;
            location = createdLocation;
            maxPlayers = createdMaxPlayers;
            startTime = createdStartTime;
            leadMember = createdLeadMember;
        }

        /// <summary>
        /// Expects five arguments: event type, location, max players, start time and leader name.
        /// The count is tested first in the condition, so the later index reads only run when all
        /// five exist. The reply leaves out the start time.
        /// </summary>
        public static async Task CreateEvent(SocketMessage message, string msg)
        {
            List<string> arg = Commands.BreakArgument(msg);
            string response = "";
            
            if (!(arg.Count == 5) || !Enum.TryParse(typeof(eventType), arg[0], out _) || !int.TryParse(arg[2], out _)
                || !Member.ValidateMemberName(arg[4]))
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            Member argMember = Member.FindMember(arg[4]);

            // Enum.Parse and int.Parse accept the same text that TryParse already checked above.
            Event thisEvent = new Event((eventType)Enum.Parse(typeof(eventType), arg[0]), arg[1], int.Parse(arg[2]), arg[3], argMember);
            EventListClass.EventList.Add(thisEvent);
            response += "EVENTTYPE:".PadRight(14) + arg[0] + "\n" +
                "LOCATION:".PadRight(14) + arg[1] + "\n" +
                "MAX PLAYERS:".PadRight(14) + arg[2] + "\n" +
                "LEADER:".PadRight(14) + arg[4];

            // The event file is rewritten before the reply goes out.
            EventListClass.EventsToFile();
            await Responses.Message(message, response);
        }

        /// <summary>
        /// Expects one argument, the event id. A match removes the event's member pairs, saves both
        /// pair files, then removes the event and saves the event file.
        /// </summary>
        public static async Task DeleteEvent(SocketMessage message, string msg)
        {
            List<string> arg = Commands.BreakArgument(msg);
            string response = "";
            // argId is -1 when the count is not 1; the count check below returns before it is
            // used.
            int argId = arg.Count == 1 ? int.Parse(arg[0]) : -1;
            bool match = false;
            if (!(arg.Count == 1))
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            foreach (Event thisEvent in EventListClass.EventList)
            {
                if (thisEvent.eventId == argId)
                {
                    match = true;
                    response += "Removed " + thisEvent.createdEvent + " scheduled for " + thisEvent.startTime +". EventID: " + thisEvent.eventId;
                    // Pairs are cleared and both pair files are saved before the event goes, so no
                    // saved pair points at an id that is missing from the event file.
                    EventMembers.ClearEventMembers(thisEvent);
                    EventMembers.EventMembersToFile();
                    EventMembers.AcceptedMembersToFile();
                    EventListClass.EventList.Remove(thisEvent);
                    EventListClass.EventsToFile();
                    // Required right after EventList.Remove: continuing the foreach over a changed
                    // List would throw InvalidOperationException.
                    break;
                }
            }
            if (!match)
            {
                // An id that matches no event gets the syntax error reply.
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            await Responses.Message(message, response);
        }

        /// <summary>
        /// Ignores its arguments. It sorts a copy by id, so the order of the shared EventList is
        /// unchanged.
        /// </summary>
        public static async Task ShowEvents(SocketMessage message, string msg)
        {
            List<Event> SortedEvent = EventListClass.EventList.OrderBy(o => o.CreatedEventId).ToList();
            string response = "CURRENT EVENTS LIST\n";
            // The header widths match the PadRight widths used for each row below; longer values
            // are not cut and shift the later columns.
            response += "ID".PadRight(3) + "TYPE".PadRight(12) + "LOCATION".PadRight(16) + "PLAYERS".PadRight(11) + "TIME".PadRight(12) + "ORGANISER".PadRight(14) + "\n";
            foreach (Event thisEvent in SortedEvent)
            {
                response +=
                    thisEvent.eventId.ToString().PadRight(3) +
                    thisEvent.createdEvent.ToString().PadRight(12) +
                    thisEvent.location.PadRight(16) +
                    thisEvent.maxPlayers.ToString().PadRight(11) +
                    thisEvent.startTime.PadRight(12) +
                    thisEvent.leadMember.AvatarName.PadRight(14) + "\n";
            }
            // Appends the current UTC time, formatted by DateTime.ToString in the current culture.
            response += "\nUTC TIME:" + DateTime.UtcNow.ToString() + "\n";

            await Responses.Message(message, response);
        }

        /// <summary>
        /// Expects one argument, an event id. It lists joined members from EventMembersList, then
        /// accepted members from AcceptedMembersList, three names of 20 characters per row.
        /// </summary>
        public static async Task EventInfo(SocketMessage message, string msg)
        {
            List<string> arg = Commands.BreakArgument(msg);
            string response = "This Event has the following people willing to participate. \n";
            List<string> membersInEvent = new List<string>();
            int lineCounter = 0;
            int memberCounter = 0;
            if (!(arg.Count == 1))
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            foreach (EventMembers eventMember in EventMembers.EventMembersList)
            {
                // int.Parse(arg[0]) runs for each pair; an unknown id matches nothing and gives
                // "NO USERS".
                if (eventMember.GetEvent.eventId == int.Parse(arg[0]))
                {
                    membersInEvent.Add(eventMember.GetMember.AvatarName);
                    memberCounter++;
                }
            }
            if (memberCounter < 1)
            {
                response += "NO USERS";
            }
            foreach (string memberName in membersInEvent)
            {
                // A line break is added before the fourth name on a row, so five names print as a
                // row of three and then a row of two.
                if (lineCounter > 2)
                {
                    response += "\n";
                    lineCounter = 0;
                }
                response += memberName.PadRight(20);
                lineCounter++;
            }
            memberCounter = 0;
            lineCounter = 0;
            response += "\n\nPlayers accepted into Event.\n";
            // The accepted section prints nothing extra when no one is accepted.
            foreach (EventMembers thisEventMember in EventMembers.AcceptedMembersList)
            {
                if (thisEventMember.GetEvent.CreatedEventId == int.Parse(arg[0]))
                {
                    if (lineCounter > 2)
                    {
                        response += "\n";
                        lineCounter = 0;
                    }
                    response += thisEventMember.GetMember.AvatarName.PadRight(20);
                    lineCounter++;
                }
            }
            
            await Responses.Message(message, response);
        }

        /// <summary>
        /// Returns the lowest id from 1 to 99 that no event uses. With ids {1, 2}, i=1 and i=2 each
        /// find a match and continue; at i=3 every event sets index to 3 and match stays false, so
        /// 3 is returned. With ids {2}, 1 is returned. With no events the inner loop never runs, so
        /// the result is 0. If every id up to 99 is taken, match is still true at the end and -1 is
        /// returned.
        /// </summary>
        public int NextEventId()
        {
            int index = 0;
            bool match = false;
            for(int i=1;i<100;i++)
            {
                foreach (Event eventIn in EventListClass.EventList)
                {
                    // match is reset for each event and set only by an equal id. After a full pass
                    // without a hit it is false, and index holds the i being tested.
                    match = false;
                    if(i == eventIn.CreatedEventId)
                    {
                        match=true;
                        break;
                    }
                    index = i;
                    match = false;
                }
                if(!match)
                {
                    break;
                }
            }
            if(!match)
            return index;
            return -1;
        }
    }

    /// <summary>
    /// Pairs one member with one event. The static lists below hold pairs that have joined
    /// (EventMembersList) and pairs that have been accepted (AcceptedMembersList).
    /// </summary>
    internal class EventMembers
    {
        private Member member;
        private Event thisEvent;

        public Member GetMember { get { return member; } set { member = value; } }

        public Event GetEvent { get { return thisEvent; } set { thisEvent = value; } }

        public EventMembers(Member createdMember, Event createdEvent)
        {
            member = createdMember;
            thisEvent = createdEvent;
        }

        /// <summary>
        /// A pair sits in one list at a time when moved by EventAcceptMember or EventDenyMember,
        /// because each move adds the same object to one list and removes it from the other.
        /// </summary>
        public static List<EventMembers> EventMembersList = new List<EventMembers>();
        public static List<EventMembers> AcceptedMembersList = new List<EventMembers>();

        /// <summary>
        /// Expects two arguments: avatar name and event id. A pair already in either list is
        /// refused as a duplicate; otherwise it joins EventMembersList and only that file is
        /// rewritten.
        /// </summary>
        public static async Task JoinEvent(SocketMessage message, string msg)
        {
            List<string> arg = BreakArgument(msg);
            Member matchedMember = null;
            Event matchedEvent = null;
            bool memberMatch = false, eventMatch = false, duplicate = false;

            if (!(arg.Count == 2))
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }

            // The duplicate flag is passed through both checks, so a hit in the first list stays
            // true after the second.
            duplicate = CheckDuplicateMembers(arg[0], arg[1], EventMembersList, duplicate);
            duplicate = CheckDuplicateMembers(arg[0], arg[1], AcceptedMembersList, duplicate);

            if (duplicate)
            {
                await Responses.Error(message, Responses.errorDuplicate);
                return;
            }

            // These loops do not break, so when names or ids repeat, the last match is the one
            // used.
            foreach (Member thisMember in MemberListClass.MemberList)
            {
                if (thisMember.AvatarName == arg[0])
                {
                    memberMatch = true;
                    matchedMember = thisMember;
                }
            }
            foreach (Event thisEvent in EventListClass.EventList)
            {
                if (thisEvent.CreatedEventId == int.Parse(arg[1]))
                {
                    eventMatch = true;
                    matchedEvent= thisEvent;
                }
            }
            if (eventMatch && memberMatch)
            {
                EventMembersList.Add(new EventMembers(matchedMember, matchedEvent));
                EventMembersToFile();
                await Responses.Message(message, "Player " + matchedMember.AvatarName + " listed in event " + matchedEvent.CreatedEvent + " at " + matchedEvent.StartTime);
                return;
            }
            else
            {
                // A missing member or event is answered with a normal message, not
                // Responses.Error.
                await Responses.Message(message, "No event or player exists");
                return;
            }
        }

        /// <summary>
        /// Expects at least two arguments, avatar name then event id; extra arguments are ignored.
        /// It moves a matching pair from EventMembersList to AcceptedMembersList and rewrites both
        /// files. A pair already accepted is refused. When no joined pair matches, no reply is
        /// sent.
        /// </summary>
        public static async Task EventAcceptMember(SocketMessage message, string msg)
        {
            List<string> arg = BreakArgument(msg);
            string response = "";
            bool duplicate = false;
            if(arg.Count < 2)
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            duplicate = CheckDuplicateMembers(arg[0], arg[1], AcceptedMembersList, duplicate);
            if (duplicate)
            {
                await Responses.Error(message, Responses.errorDuplicate);
                return;
            }
            foreach (EventMembers thisEventMember in EventMembersList)
            {
                if(thisEventMember.GetEvent.CreatedEventId == int.Parse(arg[1]) && thisEventMember.GetMember.AvatarName == arg[0])
                {
                    AcceptedMembersList.Add(thisEventMember);
                    EventMembersList.Remove(thisEventMember);
                    response += "Player " + thisEventMember.GetMember.AvatarName + " has been accepted into event " + thisEventMember.GetEvent.CreatedEvent + " at " + thisEventMember.GetEvent.StartTime;
                    EventMembersToFile();
                    AcceptedMembersToFile();
                    await Responses.Message(message, response);
                    // Required after the Remove on the list being enumerated; the next step of the
                    // foreach would throw.
                    break;
                }
            }
        }

        /// <summary>
        /// The reverse of EventAcceptMember: it moves a matching accepted pair back to
        /// EventMembersList, saves both files and sends no reply when nothing matches.
        /// </summary>
        public static async Task EventDenyMember(SocketMessage message, string msg)
        {
            List<string> arg = BreakArgument(msg);
            string response = "";
            if (arg.Count < 2)
            {
                await Responses.Error(message, Responses.errorSyntax);
                return;
            }
            foreach (EventMembers thisEventMember in AcceptedMembersList)
            {
                if (thisEventMember.GetEvent.CreatedEventId == int.Parse(arg[1]) && thisEventMember.GetMember.AvatarName == arg[0])
                {
                    EventMembersList.Add(thisEventMember);
                    AcceptedMembersList.Remove(thisEventMember);
                    response += "Player " + thisEventMember.GetMember.AvatarName + " has been removed from event " + thisEventMember.GetEvent.CreatedEvent + " at " + thisEventMember.GetEvent.StartTime;
                    EventMembersToFile();
                    AcceptedMembersToFile();
                    await Responses.Message(message, response);
                    break;
                }
            }
        }

        /// <summary>
        /// Matches pairs by event id rather than by object, so pairs loaded from file that carry
        /// the same id are also removed.
        /// </summary>
        public static void ClearEventMembers(Event thisEvent)
        {
            EventMembersList.RemoveAll(eventMember => eventMember.GetEvent.CreatedEventId == thisEvent.CreatedEventId);
            AcceptedMembersList.RemoveAll(eventMember => eventMember.GetEvent.CreatedEventId == thisEvent.CreatedEventId);
        }

        /// <summary>
        /// Returns true on the first pair whose event id and avatar name both match; otherwise
        /// returns currentState, so callers can chain checks. int.Parse(argEvent) throws on a
        /// non-numeric id once the list has any entry.
        /// </summary>
        public static bool CheckDuplicateMembers(string argMember, string argEvent, List<EventMembers> argEventMember, bool currentState)
        {
            foreach (EventMembers eventMember in argEventMember)
            {
                if (eventMember.GetEvent.CreatedEventId == int.Parse(argEvent) && eventMember.GetMember.AvatarName == argMember)
                {
                    return true;
                }
            }
            return currentState;
        }

        /// <summary>
        /// Each line is avatar name, then event id. ReturnEvent searches EventList, so FileToEvents
        /// must already have run or the pair gets a null event. Pairs are appended without clearing
        /// the list.
        /// </summary>
        public static void FileToEventMembers()
        {
            using (StreamReader file = new StreamReader("../../" + @"/Resources/eventmemberslist.csv"))
            {
                string line;
                while((line = file.ReadLine()) != null)
                {
                    string[] pieces = line.Split(',');
                    EventMembersList.Add(new EventMembers(MemberListClass.ReturnMember(pieces[0]), EventListClass.ReturnEvent(pieces[1])));
                }
            }
            return;
        }

        /// <summary>
        /// Writes avatar name and event id per line, the order FileToEventMembers reads back.
        /// </summary>
        public static void EventMembersToFile()
        {
            System.IO.File.WriteAllText("../../" + @"/Resources/eventmemberslist.csv", string.Empty);
            using (StreamWriter file = new StreamWriter("../../" + @"/Resources/eventmemberslist.csv"))
            {
                for (int i = 0; i < EventMembersList.Count; i++)
                {
                    file.WriteLine(EventMembersList[i].GetMember.AvatarName + "," + EventMembersList[i].GetEvent.CreatedEventId);
                }
            }
            return;
        }

        /// <summary>
        /// Same format as EventMembersToFile, built in memory and written in one call.
        /// </summary>
        public static void OutputEventMembersList()
        {
            System.IO.File.WriteAllText("../../" + @"/Resources/eventmemberslist.csv", string.Empty);
            string file = "";
            for (int i = 0; i < EventMembersList.Count; i++)
            {
                file += (EventMembersList[i].GetMember.AvatarName + "," + EventMembersList[i].GetEvent.CreatedEventId + Environment.NewLine);
            }
            using (StreamWriter writer = new StreamWriter("../../" + @"/Resources/eventmemberslist.csv"))
            {
                writer.Write(file);
            }
            return;
        }

        /// <summary>
        /// Same line format and load order rule as FileToEventMembers, filling AcceptedMembersList.
        /// </summary>
        public static void FileToAcceptedMembers()
        {
            using (StreamReader file = new StreamReader("../../" + @"/Resources/acceptedmemberslist.csv"))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                {
                    string[] pieces = line.Split(',');
                    AcceptedMembersList.Add(new EventMembers(MemberListClass.ReturnMember(pieces[0]), EventListClass.ReturnEvent(pieces[1])));
                }
            }
            return;
        }

        /// <summary>
        /// Writes avatar name and event id per accepted pair, the order FileToAcceptedMembers
        /// reads.
        /// </summary>
        public static void AcceptedMembersToFile()
        {
            System.IO.File.WriteAllText("../../" + @"/Resources/acceptedmemberslist.csv", string.Empty);
            using (StreamWriter file = new StreamWriter("../../" + @"/Resources/acceptedmemberslist.csv"))
            {
                for (int i = 0; i < AcceptedMembersList.Count; i++)
                {
                    file.WriteLine(AcceptedMembersList[i].GetMember.AvatarName + "," + AcceptedMembersList[i].GetEvent.CreatedEventId);
                }
            }
            return;
        }

        /// <summary>
        /// Same format as AcceptedMembersToFile, built in memory and written in one call.
        /// </summary>
        public static void OutputAcceptedMembersList()
        {
            System.IO.File.WriteAllText("../../" + @"/Resources/acceptedmemberslist.csv", string.Empty);
            string file = "";
            for (int i = 0; i < AcceptedMembersList.Count; i++)
            {
                file += (AcceptedMembersList[i].GetMember.AvatarName + "," + AcceptedMembersList[i].GetEvent.CreatedEventId + Environment.NewLine);
            }
            using (StreamWriter writer = new StreamWriter("../../" + @"/Resources/acceptedmemberslist.csv"))
            {
                writer.Write(file);
            }
            return;
        }
    }
}
