using System.Text.Json;
using Xunit;
using static BotsFixture;

/// <summary>The '>' bot, driven by members' messages and clicks through the stand-in.</summary>
[Collection("bots")]
public class CommandBotTests(BotsFixture bots)
{
    /// <summary>
    /// Joins the contents of all bot messages of one step, one per line, so that a command
    /// answering with several messages compares as one string.
    /// </summary>
    async Task<string> Say(string user, string content) => string.Join("\n", (await bots.Say(user, content)).Select(reply => reply.Content));

    [Fact]
    public async Task TestAnswers()
    {
        Assert.Equal("Test Finished. Success.", await Say("alice", ">test"));
        Assert.Equal("Test Finished. hello", await Say("alice", ">testinput hello"));
    }

    [Fact]
    public async Task IdsOfARoleAndAChannel()
    {
        Assert.Equal("365877005528334337", await Say("bob", ">GRI <@&365877005528334337>"));
        Assert.Equal("365064128563511299", await Say("bob", ">GCI <#365064128563511299>"));
    }

    [Fact]
    public async Task GrondwetGivesTheLink()
    {
        Assert.StartsWith("https://drive.google.com/open?id=", await Say("bob", ">Grondwet"));
    }

    [Fact]
    public async Task HelpListsTheCommandsAndExplainsOne()
    {
        Assert.StartsWith("ALL COMMANDS:", await Say("bob", ">Help"));
        Assert.Equal("Gets the Role ID of the passed parameter. Example: >GRI <@&366298374875512834>", await Say("bob", ">HelpCommand >gri"));
    }

    [Fact]
    public async Task UserShowsTheSheetAndTheStrafbladOnlyToTheRechtssecretaris()
    {
        string sheet = await Say("alice", ">User <@bob>");
        Assert.StartsWith($"Data on <@{Bob}> ---\nPlaying Game: True: Chess\nIn de Regering: False\n", sheet);
        Assert.Contains("Strafblad:", sheet);
        Assert.DoesNotContain("Strafblad:", await Say("carol", ">User <@bob>"));
    }

    [Fact]
    public async Task VotingHandsTheRoleToEveryoneAndTakesItBack()
    {
        // Carol's attempt yields no bot message at all, while Alice's succeeds.
        Assert.Empty(await bots.Say("carol", ">StartVoting"));
        string started = await Say("alice", ">StartVoting");
        Assert.Contains("Added role Stemrecht to user ⁦carol⁩#1003", started);
        Assert.EndsWith("Finished. Start the vote.", started);
        Assert.Contains("<@&366298374875512834>", await Say("alice", ">User <@carol>"));
        Assert.Empty(await bots.Say("carol", ">StopVoting"));
        string stopped = await Say("alice", ">StopVoting");
        Assert.Contains("Removed role Stemrecht from user ⁦carol⁩#1003", stopped);
        Assert.EndsWith("Stopped the vote.", stopped);
        Assert.DoesNotContain("<@&366298374875512834>", await Say("alice", ">User <@carol>"));
        Assert.Equal("Test Finished. Success.", Assert.Single(await bots.Say("alice", ">test", "voting")).Content);
    }

    [Fact]
    public async Task CrimeRecordIsKeptByTheOpperrechterOnly()
    {
        Assert.Contains("theft - nog geen - nvt", await Say("alice", ">AddCrime <@carol> theft"));
        Assert.Contains("niet berechten voor murder", await Say("alice", ">EndJudge <@carol> murder exile"));
        Assert.Equal($"U heeft <@{Carol}> gestraft voor theft", await Say("alice", ">EndJudge <@carol> theft fine"));
        Assert.Equal($"U heeft <@{Carol}> vergeven voor theft", await Say("alice", ">Forgive <@carol> theft"));
        Assert.Contains("theft - fine - ok", await Say("alice", ">User <@carol>"));
        Assert.Equal("You aren't allowed to execute this command.", await Say("bob", ">AddCrime <@carol> theft"));
    }

    [Fact]
    public async Task RockPaperScissorsMovesTheStakeAndKeepsTheBalances()
    {
        // Alice challenges Bob for 10. Carol's click on accept is refused because she is not in
        // the game, and Bob's accept brings the rock, paper and scissors buttons. Alice's first
        // choice produces no message. Bob's scissors against Alice's rock wins for Alice, so the
        // balances become 10 and -10.
        var challenge = Assert.Single(await bots.Say("alice", ">rps <@bob> 10"));
        Assert.Equal(new[] { "accept", "reject" }, challenge.Buttons.Select(button => button.CustomId));
        Assert.Equal($"<@{Carol}> You are not participating", Assert.Single(await bots.Click("carol", "accept")).Content);
        Assert.Equal(new[] { "rock", "paper", "scissors" }, Assert.Single(await bots.Click("bob", "accept")).Buttons.Select(button => button.CustomId));
        Assert.Empty(await bots.Click("alice", "rock"));
        Assert.Equal($"<@{Alice}> Won!", Assert.Single(await bots.Click("bob", "scissors")).Content);
        Assert.Equal(10, Balance(Alice));
        Assert.Equal(-10, Balance(Bob));
        // A tie leaves the balances unchanged.
        Assert.Empty(await bots.Click("bob", "rock"));
        Assert.Equal($"<@{Alice}> <@{Bob}> Tie!", Assert.Single(await bots.Click("alice", "rock")).Content);
        Assert.Equal(10, Balance(Alice));
        Assert.Equal(-10, Balance(Bob));

        // After the restart, the balances come back from the file when the guild becomes
        // available. Bob's win of 4 then gives 10 - 4 = 6 for Alice and -10 + 4 = -6 for Bob.
        bots.RestartCommandBot();

        await bots.Say("alice", ">rps <@bob> 4");
        await bots.Click("bob", "accept");
        await bots.Click("alice", "paper");
        Assert.Equal($"<@{Bob}> Won!", Assert.Single(await bots.Click("bob", "scissors")).Content);
        Assert.Equal(6, Balance(Alice));
        Assert.Equal(-6, Balance(Bob));
    }

    /// <summary>
    /// The bot serializes a dictionary with ulong keys. System.Text.Json writes those keys as JSON
    /// property names, so they are read back here as strings.
    /// </summary>
    float Balance(string user) => JsonSerializer.Deserialize<Dictionary<string, float>>(File.ReadAllText(bots.BalancesFile))[user];

    [Fact]
    public async Task EmbedButtonsAnswerWithTheirReplies()
    {
        // After the title and description, the quoted arguments come in label/reply pairs. Per the
        // asserts below, an "<if ...>" reply gives the part after %% when its condition is false
        // and the part before when it is true, "<dm>" sends the reply to the clicker by DM, and "_
        // _" gives no reply.
        var embed = Assert.Single(await bots.Say("alice",
            """>embed "Rules" "Read them" "OK" "<mention> agreed" "Why" "<if userid<1>never%%always" "Sure" "<if userid=userid>yes%%no" "DM" "<dm>hi" "Quiet" "_ _" """));
        Assert.Equal(("Rules", "Read them"), (embed.Title, embed.Description));
        Assert.Equal(new[] { "OK", "Why", "Sure", "DM", "Quiet" }, embed.Buttons.Select(button => button.CustomId));
        Assert.Equal($"<@{Bob}> agreed", Assert.Single(await bots.Click("bob", "OK")).Content);
        Assert.Equal("always", Assert.Single(await bots.Click("bob", "Why")).Content);
        Assert.Equal("yes", Assert.Single(await bots.Click("bob", "Sure")).Content);
        var dm = Assert.Single(await bots.Click("bob", "DM"));
        Assert.Equal(("dm:bob", "hi"), (dm.Channel, dm.Content));
        Assert.Empty(await bots.Click("bob", "Quiet"));
    }
}
