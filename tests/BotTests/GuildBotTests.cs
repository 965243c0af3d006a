/*
 * Checks the guild bot end to end by sending '!' commands as one member and asserting on the text
 * it replies with and on the member file it writes. Every test goes through the shared bots
 * fixture, so members, events and convoys made by one test stay visible to later tests. To keep
 * tests apart, each one creates members under its own names and finds the event or convoy IDs it
 * needs by searching listings for text unique to that test. The last test restarts the guild bot
 * and compares command output from before and after the restart.
 */
using Xunit;

/// <summary>The guild bot ('!'), driven by a member's messages through the stand-in.</summary>
[Collection("bots")]
public class GuildBotTests(BotsFixture bots)
{
    /// <summary>
    /// Joins the text of every reply with newlines, so an assertion still matches when the bot
    /// splits its answer over several messages.
    /// </summary>
    async Task<string> Say(string content) => string.Join("\n", (await bots.Say("alice", content)).Select(reply => reply.Content));

    [Fact]
    public async Task HelpShowsTheMenusAndRejectsAnUnknownTopic()
    {
        // The bare help command and the user topic are checked with Assert.Single, so each must
        // come back as exactly one reply.
        var help = await bots.Say("alice", "!help");
        Assert.Contains("HELP MENU\n!help events", Assert.Single(help).Content);
        Assert.Contains("EVENT HELP MENU", await Say("!help events"));
        Assert.Contains("USER HELP MENU", Assert.Single(await bots.Say("alice", "!help user")).Content);
        Assert.Contains("CONVOY HELP MENU", await Say("!help convoy"));
        Assert.Contains("LIST OF PROPERTIES", await Say("!help skills"));
        // An unknown topic falls through to the generic syntax error rather than to any menu.
        Assert.Contains("There is an error in the syntax", await Say("!help nonsense"));
    }

    [Fact]
    public async Task ShowSkillsListsTheSettableProperties()
    {
        string skills = await Say("!showskills");
        Assert.Contains("Mining", skills);
        Assert.Contains("CraftSword", skills);
    }

    [Fact]
    public async Task CreateUserWritesTheMemberOnce()
    {
        // Too few arguments give the syntax error, and nothing is written for this call.
        Assert.Contains("There is an error in the syntax", await Say("!createuser Cara"));
        Assert.Contains("Created Member\nName: Cara\nRole: Healer", await Say("!createuser Cara Healer 2"));
        Assert.Contains("User Exists", await Say("!createuser Cara Tank 1"));
        // Exactly one saved line for the name shows that the duplicate request above appended
        // nothing.
        Assert.Single(File.ReadAllLines(bots.MemberFile), line => line.StartsWith("Cara,"));
    }

    [Fact]
    public async Task InfoShowsTheTableOneSheetOrNotFound()
    {
        await Say("!createuser Ivy Tank 1");
        // A newly created member appears in the table as the name followed by two zero columns.
        Assert.Matches(@"\nIvy +0 +0", await Say("!info"));
        Assert.Contains("Name: Ivy", await Say("!info Ivy"));
        Assert.Contains("Username or Guildname not found", await Say("!info Nobody"));
    }

    [Fact]
    public async Task RolesListsMembersByRole()
    {
        await Say("!createuser Rex Scout 3");
        Assert.Matches(@"\nRex +Scout\n", await Say("!roles"));
        Assert.Matches(@"\nRex +Scout\n", await Say("!roles Scout"));
        // A role filter leaves out members whose stored role differs.
        Assert.DoesNotContain("Rex", await Say("!roles Healer"));
    }

    [Fact]
    public async Task EditUserChangesAndSavesTheMember()
    {
        await Say("!createuser Eve Healer 2");
        // An unknown guild name is refused in the next step, while this one is accepted.
        Assert.Contains("Eve's guild changed to: RUIN", await Say("!edituser Eve Guild RUIN"));
        Assert.Contains("Not a valid Guild", await Say("!edituser Eve Guild Nowhere"));
        Assert.Contains("Eve's subclass is now Bow", await Say("!edituser Eve Weapon Bow"));
        Assert.Contains("Eve's Mining tier is now set at Expert", await Say("!edituser Eve Mining 5"));
        Assert.Contains("Eve's CraftCrossbow tier is now set at Master", await Say("!edituser Eve CraftCrossbow 6"));
        Assert.Contains("Country is now set as NL", await Say("!edituser Eve Country NL"));
        string saved = File.ReadAllLines(bots.MemberFile).Single(line => line.StartsWith("Eve,"));
        // The saved record starts with the name, then a value the bot stores next to the weapon,
        // then the weapon, the guild and the Mining tier (5 becomes Expert).
        Assert.StartsWith("Eve,Hunter,Bow,RUIN,Expert,", saved);
        // The record ends with CraftCrossbow at Master (6), four untouched tiers still at
        // Beginner, the role, five empty fields, the country and the third createuser argument.
        Assert.EndsWith(",Master,Beginner,Beginner,Beginner,Beginner,Healer,,,,,NL,2", saved);
    }

    [Fact]
    public async Task ListShowsMembersWithAtLeastThatTier()
    {
        await Say("!createuser Max Miner 1");
        await Say("!createuser Min Miner 1");
        await Say("!edituser Max Mining 4");
        // The threshold is inclusive from tier 3 up, so Max at tier 4 (shown as Adept) is listed
        // and Min, never edited, is not.
        string list = await Say("!list Mining 3");
        Assert.Matches(@"\nMax +Adept", list);
        Assert.DoesNotContain("Min", list);
    }

    [Fact]
    public async Task DeleteUserRemovesTheMemberAndKeepsTheFileWhole()
    {
        await Say("!createuser Del Healer 2");
        Assert.Contains("Deleted", await Say("!deleteuser Del"));
        Assert.Contains("Error: Incorrect syntax or number of arguments.", await Say("!deleteuser"));
        Assert.DoesNotContain(File.ReadAllLines(bots.MemberFile), line => line.StartsWith("Del,"));
        // After a deletion, every remaining line must still split into 58 comma-separated fields.
        Assert.All(File.ReadAllLines(bots.MemberFile), line => Assert.Equal(58, line.Split(',').Length));
    }

    [Fact]
    public async Task EventsAreCreatedListedAndRemoved()
    {
        await Say("!createuser Lea Healer 2");
        // The last argument must name an existing member, as the next call with an unknown name
        // gets the syntax error.
        Assert.Contains("LOCATION:     Fort", await Say("!newevent GvG Fort 20 18:00 Lea"));
        Assert.Contains("There is an error in the syntax", await Say("!newevent GvG Bay 20 18:00 Nobody"));
        // The ID is read from the listing line that holds this test's unique location.
        string id = BotsFixture.IdOn(await Say("!events"), "Fort");
        Assert.Contains("Removed GvG scheduled for 18:00. EventID: " + id, await Say("!deleteevent " + id));
        Assert.DoesNotContain("Fort", await Say("!events"));
    }

    [Fact]
    public async Task MembersSignUpAndAreAccepted()
    {
        await Say("!createuser Sam Healer 2");
        await Say("!newevent RedHG Gate 5 20:00 Sam");
        string id = BotsFixture.IdOn(await Say("!events"), "Gate");
        Assert.Contains("Player Sam listed in event RedHG at 20:00", await Say($"!joinevent Sam {id}"));
        Assert.Contains("Member of that name is already signed to that event", await Say($"!joinevent Sam {id}"));
        Assert.Contains("Player Sam has been accepted into event RedHG at 20:00", await Say($"!eventaccept Sam {id}"));
        // After acceptance, the sign-up section reads NO USERS and the member appears under the
        // accepted heading.
        Assert.Matches(@"NO USERS\n\nPlayers accepted into Event.\nSam ", await Say($"!eventinfo {id}"));
    }

    [Fact]
    public async Task AcceptedMembersLeaveAnEvent()
    {
        await Say("!createuser Sue Healer 2");
        await Say("!newevent RedHG Gorge 5 21:00 Sue");
        string id = BotsFixture.IdOn(await Say("!events"), "Gorge");
        await Say($"!joinevent Sue {id}");
        await Say($"!eventaccept Sue {id}");
        Assert.Contains("Player Sue has been removed from event RedHG at 21:00", await Say($"!leaveevent Sue {id}"));
        // Index 1 is the text after the accepted heading, so only that section is searched.
        Assert.DoesNotContain("Sue", (await Say($"!eventinfo {id}")).Split("Players accepted into Event.")[1]);
    }

    [Fact]
    public async Task ConvoysAreRequestedEditedAndRemoved()
    {
        await Say("!createuser Cal Trader 1");
        Assert.Contains("There is an error in the syntax", await Say("!createconvoy"));
        Assert.Contains("NEW CONVOY REQUEST ADDED\nRequest made by:   Cal", await Say("!createconvoy Cal Lymhurst Hides 500"));
        // The trailing space in the marker stops it from matching a requester whose name only
        // begins with these letters.
        string id = BotsFixture.IdOn(await Say("!convoy"), "Requester: Cal ");
        Assert.Contains("There is an error in the syntax", await Say($"!editconvoy {id}"));
        Assert.Contains("CONVOY REQUEST MODIFIED", await Say($"!editconvoy {id} Cal Martlock Ore 900"));
        // The listing row must show the new location and stock, which proves the edit replaced the
        // stored fields.
        Assert.Matches($@"ID: {id} +Requester: Cal +Location: Martlock +Stock: Ore", await Say("!convoy"));
        Assert.Contains("Removed convoy with ID of " + id, await Say("!deleteconvoy " + id));
        Assert.DoesNotContain("Requester: Cal ", await Say("!convoy"));
    }

    [Fact]
    public async Task EverythingIsThereAfterARestart()
    {
        await Say("!createuser Kim Healer 2");
        await Say("!createuser Kip Tank 1");
        foreach (string edit in new[] { "Guild Nilfgaard", "Weapon FireStaff", "Smelting 5", "Tanning 4", "Cutting 6", "CraftArcaneStaff 7", "CraftSword 6", "Country NL" })
            await Say("!edituser Kim " + edit);
        await Say("!newevent GvG Keep 20 18:00 Kim");
        await Say("!newevent RedHG Moat 5 19:00 Kip");
        string events = await Say("!events");
        string kept = BotsFixture.IdOn(events, "Keep"), dropped = BotsFixture.IdOn(events, "Moat");
        await Say($"!joinevent Kim {kept}");
        await Say($"!joinevent Kip {kept}");
        await Say($"!eventaccept Kim {kept}");
        await Say($"!joinevent Kim {dropped}");
        // This event is deleted while it still has a sign-up, so the restart also shows whether
        // the deletion was saved.
        await Say("!deleteevent " + dropped);
        await Say("!createconvoy Kim Thetford Logs 300");
        string[] checks = { "!info Kim", "!info Kip", "!eventinfo " + kept, "!convoy" };
        var before = new List<string>();
        foreach (string check in checks)
            before.Add(await Say(check));
        // Only the text before "UTC TIME" is kept for comparison.
        events = (await Say("!events")).Split("UTC TIME")[0];

        // From here on, all answers must come from what the bot reloads after the restart.
        bots.RestartGuildBot();

        for (int i = 0; i < checks.Length; i++)
            Assert.Equal(before[i], await Say(checks[i]));
        Assert.Equal(events, (await Say("!events")).Split("UTC TIME")[0]);
        // Checking edited values in the output taken before the restart makes sure the equality
        // checks above compare real data.
        Assert.Contains("Smelting:    Expert", before[0]);
        Assert.Contains("CraftArcaneStaff:      GrandMaster", before[0]);
        // Kip was only signed up, never accepted, so a successful accept shows the sign-up list
        // survived the restart.
        Assert.Contains("Player Kip has been accepted into event GvG", await Say($"!eventaccept Kip {kept}"));
    }
}
