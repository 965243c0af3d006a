/*
 * Handles Discord button clicks and holds the bot's shared in-memory state, plus a paged fetch of
 * YouTube comment threads. HandleInteractionAsync first defers the interaction, then runs the
 * rock-paper-scissors flow: accept and reject act on an entry in _activegames, and move buttons
 * record picks in _weapon, moving the stake in _stakes between two _balances entries once both
 * sides have picked. The same click then goes through the custom reply lookup in replies, which
 * fills placeholders, resolves an optional conditional and posts to the channel or a direct
 * message. A pair must already be stored in _activegames, and both players must already have
 * _balances entries, before the game buttons can settle anything. GetAllComments is independent of
 * the handler and returns up to a few hundred top-level comments for one video.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Discord;
using Discord.WebSocket;

partial class Program
{
    /// <summary>
    /// Balance per user id as a float, changed in place by rock-paper-scissors settlement; the +=
    /// and -= used there need the key to exist already.
    /// </summary>
    private Dictionary<ulong, float> _balances = new Dictionary<ulong, float>();
    private readonly Random _random = new Random();
    /// <summary>
    /// Maps a button custom id to a reply template. The lookup at the end of HandleInteractionAsync
    /// reads it, and an id with no entry or the value "_ _" produces no reply.
    /// </summary>
    Dictionary<string, string> replies = new();
    /// <summary>
    /// Payout numbers keyed by a run of three or two identical symbols, all taken from the _slots
    /// array below.
    /// </summary>
    private Dictionary<string, int> _slotPayouts = new Dictionary<string, int>
    {
        { "🍒🍒🍒", 30 },
        { "🍋🍋🍋", 30 },
        { "🍉🍉🍉", 30 },
        { "🍇🍇🍇", 30 },
        { "🔔🔔🔔", 50 },
        { "⭐⭐⭐", 70 },
        { "💎💎💎", 120 },
        { "🍒🍒", 20 },
        { "🍋🍋", 20 },
        { "🍉🍉", 20 },
        { "🍇🍇", 20 },
        { "🔔🔔", 30 },
        { "⭐⭐", 25 },
        { "💎💎", 40 },
    };
    /// <summary>
    /// The seven symbols that make up every key in _slotPayouts.
    /// </summary>
    private string[] _slots = new[] { "🍒", "🍋", "🍉", "🍇", "🔔", "⭐", "💎" };
    /// <summary>
    /// Four Russian word pools: noun subjects, verbs, noun objects, and closing phrases; only the
    /// closing phrases carry a final period.
    /// </summary>
    private string[] subjects = { "жизнь", "судьба", "успех", "смысл", "мудрость", "время", "путь", "человек", "маяковкский" };
    private string[] verbs = { "приходит", "уходит", "изменяет", "показывает", "скрывает", "учит", "движет", "кушает" };
    private string[] objects = { "возможности", "истину", "тайны", "потери", "победы", "испытания", "новый день", "клавиатуру" };
    private string[] endings = { "и так всегда.", "пока не поздно.", "если ты готов.", "без сомнений.", "навсегда." };
    async Task HandleInteractionAsync(SocketInteraction interaction)
    {


        // Acknowledging at once keeps the interaction from timing out while the handler awaits
        // other calls; every reply below is then sent as a new channel message rather than as the
        // interaction response.
        await interaction.DeferAsync();
        if (interaction is SocketMessageComponent button)
        {
            if (button.Data.CustomId == "accept")
            {


                // Only a user stored as a value in _activegames, the challenged side of a pair,
                // gets the choice buttons; clicking accept as the key side or as an outsider gets
                // the "not participating" message.
                if (_activegames.Values.Contains(interaction.User))
                {
                    await interaction.Channel.SendMessageAsync(
                    embed: EmbedWithButtons.GetEmbed("**Choose**", "Choose to play Rock-Paper-Scissors!", Color.Green),
                    components: EmbedWithButtons.GetButtons(
                        ("Rock 🪨", "rock", ButtonStyle.Secondary),
                        ("Paper 📄", "paper", ButtonStyle.Primary),
                        ("Scissors ✂️", "scissors", ButtonStyle.Secondary)));
                }
                else
                {
                    await interaction.Channel.SendMessageAsync("<@" + interaction.User.Id + "> You are not participating");
                }
            }
            if (button.Data.CustomId == "reject")
            {
                if (_activegames.Values.Contains(interaction.User))
                {
                    await interaction.Channel.SendMessageAsync("<@" + interaction.User.Id + "> Rejected.");
                    // Removes the first pair whose value is the rejecting user, which cancels that
                    // challenge.
                    _activegames.Remove(_activegames.First(x => x.Value.Equals(interaction.User)).Key);
                }
                else
                {
                    await interaction.Channel.SendMessageAsync("<@" + interaction.User.Id + "> You are not participating");
                }
            }
            // Unlike accept and reject, a move may come from either side of a pair, key or value.
            if (new HashSet<string> { "rock", "paper", "scissors" }.Contains(button.Data.CustomId))
            {
                if (_activegames.Values.Contains(interaction.User) || _activegames.Keys.Contains(interaction.User))
                {
                    // The pick is stored before the opponent is checked, so whoever clicks first
                    // just waits with a recorded move.
                    _weapon[interaction.User] = button.Data.CustomId;
                    // If the clicker is a key, the opponent is that key's value; otherwise it is
                    // the key of the pair where the clicker is the value. The check just above
                    // guarantees that one of the two matches.
                    var opponent = _activegames.TryGetValue(interaction.User, out var val)
    ? val
    : _activegames.FirstOrDefault(x => x.Value?.Equals(interaction.User) == true).Key;
                    // Settlement runs only when the opponent has a pick, meaning an entry exists
                    // and is not the empty string used after a reset. Example: A clicks rock and
                    // nothing happens because B has no entry; B then clicks paper, rock is found
                    // for A, and paper beats rock.
                    if (_weapon.Keys.Contains(opponent))
                    {
                        if (_weapon[opponent] != "")
                        {
                            // A tie moves no stake. Any other result that is not a win for the
                            // clicker goes to the else branch and is paid to the opponent.
                            if (button.Data.CustomId == _weapon[opponent])
                            {
                                await interaction.Channel.SendMessageAsync("<@" + interaction.User.Id + "> <@" + opponent.Id + "> Tie!");
                            }
                            else if (button.Data.CustomId == "rock" && _weapon[opponent] == "scissors" ||
                                button.Data.CustomId == "paper" && _weapon[opponent] == "rock" ||
                                button.Data.CustomId == "scissors" && _weapon[opponent] == "paper")
                            {
                                await interaction.Channel.SendMessageAsync("<@" + interaction.User.Id + "> Won!");
                                // The stake is read from the clicker's _stakes entry if there is
                                // one, otherwise from the opponent's. With a stake of 50, the
                                // winner's balance rises by 50 and the loser's falls by 50.
                                var stake = _stakes.Keys.Contains(interaction.User) ? _stakes[interaction.User] : _stakes[opponent];
                                _balances[interaction.User.Id] += stake;
                                _balances[opponent.Id] -= stake;
                                // Persists after every balance change. A click outside a guild
                                // passes 0, because GetValueOrDefault on an empty ulong? returns
                                // 0.
                                SaveData(interaction.GuildId.GetValueOrDefault());
                            }
                            else
                            {
                                // Reached when the picks differ and the clicker's pick does not
                                // beat the opponent's, so the opponent wins, for example scissors
                                // clicked against rock.
                                await interaction.Channel.SendMessageAsync("<@" + opponent.Id + "> Won!");
                                var stake = _stakes.Keys.Contains(interaction.User) ? _stakes[interaction.User] : _stakes[opponent];
                                _balances[opponent.Id] += stake;
                                _balances[interaction.User.Id] -= stake;
                                SaveData(interaction.GuildId.GetValueOrDefault());
                            }
                            // The round is settled, so both picks go back to empty.
                            _weapon[interaction.User] = "";
                            // The pair stays in _activegames after settlement, so the same two
                            // users can start another round with the move buttons alone.
                            _weapon[opponent] = "";
                        }
                    }
                }
            }
        }
        // Runs for every button click, including the game buttons handled above, so a game button
        // id that also has an entry in replies gets both outputs.
        try
        {
            if (interaction is SocketMessageComponent component)
            {
                replies.TryGetValue(component.Data.CustomId, out string c);
                // A missing id or the "_ _" marker ends the handler without sending anything.
                if (c == "_ _" || c == null) return;
                // <mention> becomes a user ping, <avatar> becomes a 128-pixel avatar URL, and a
                // literal backslash-n pair in the stored text becomes a real line break.
                c = c.Replace("<mention>", $"<@{interaction.User.Id}>").Replace("<avatar>", interaction.User.GetAvatarUrl(size: 128)).Replace("\\n", "\n");
                if (c.Contains("<if"))
                {
                    // The conditional syntax is "<if EXPR>then%%else". EXPR is everything between
                    // the first "<if" and the next ">", so the expression itself cannot contain
                    // ">". For "Hi <if userid==5>yes%%no", the pattern is " userid==5".
                    string pattern = c.Split("<if", StringSplitOptions.None)[1].Split(">", StringSplitOptions.None)[0];
                    // Only the word userid is substituted, so a user with id 123 turns the example
                    // into " 123==5" before evaluation.
                    string expression = pattern.Replace("userid", interaction.User.Id.ToString());
                    Console.WriteLine(expression);
                    // c is replaced with just the text after the tag, so anything before "<if" is
                    // dropped. Splitting on %% gives "yes" when the expression is true and "no"
                    // when it is false, and text after a second %% is discarded. A template with
                    // no %% whose expression is false indexes past the array, and the catch below
                    // logs that.
                    c = EvaluateBooleanExpression(expression) ? c.Split("<if" + pattern + ">", StringSplitOptions.None)[1].Split("%%", StringSplitOptions.None)[0] : c.Split("<if" + pattern + ">", StringSplitOptions.None)[1].Split("%%", StringSplitOptions.None)[1];
                }
                // A "<dm>" prefix sends the rest of the reply privately. Substring(4) removes
                // exactly the four characters of the tag, and the early return keeps the reply out
                // of the channel.
                if (c.StartsWith("<dm>"))
                {
                    await interaction.User.SendMessageAsync(c.Substring(4));
                    return;
                }
                await component.Channel.SendMessageAsync(c);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, because the interaction was already deferred at
            // the top.
            Console.WriteLine($"Error handling interaction: {ex}");
        }
    }
    /// <summary>
    /// Last-use times per user id for several timed commands; only work has a cooldown value in
    /// this file, one hour.
    /// </summary>
    private Dictionary<ulong, DateTime> _lastWorkTime = new Dictionary<ulong, DateTime>();
    private Dictionary<ulong, DateTime> _gambleTime = new Dictionary<ulong, DateTime>();
    private readonly TimeSpan WorkCooldown = TimeSpan.FromMinutes(60);
    private Dictionary<ulong, DateTime> _collectTime = new Dictionary<ulong, DateTime>();
    /// <summary>
    /// One entry per rock-paper-scissors pair: the key is one player and the value is the player
    /// allowed to accept or reject. Entries are matched by SocketUser equality, and the reject
    /// button removes them.
    /// </summary>
    private Dictionary<SocketUser, SocketUser> _activegames = new Dictionary<SocketUser, SocketUser>();
    /// <summary>
    /// Current pick per user: "rock", "paper" or "scissors", or the empty string once a round has
    /// been settled.
    /// </summary>
    private Dictionary<SocketUser, string> _weapon = new Dictionary<SocketUser, string>();
    /// <summary>
    /// Stake per user, read only when a round is settled; at least one player of a pair needs an
    /// entry before a win or loss can be paid.
    /// </summary>
    private Dictionary<SocketUser, int> _stakes = new Dictionary<SocketUser, int>();
    private string _wordleword = "";
    /// <summary>
    /// One static client is shared by every instance and request, so connections are reused and the
    /// User-Agent header is set only once.
    /// </summary>
    private static readonly HttpClient _httpClient = new HttpClient() { DefaultRequestHeaders = { { "User-Agent", "DiscordBot/1.0" } } };
    static readonly Random random = new Random();
    private string word = "";
    /// <summary>
    /// Static item store: a ulong key maps to item names with float amounts.
    /// </summary>
    private static Dictionary<ulong, Dictionary<string, float>> _inventories = new Dictionary<ulong, Dictionary<string, float>>();
    public static string language = "rus";
    /// <summary>
    /// Shop item names mapped to integer prices; two entries are priced at 0.
    /// </summary>
    static readonly Dictionary<string, int> shopItems = new Dictionary<string, int>
{
    { "Чипсеки", 75 },
    { "Удача", 400 },
    { "Открыть пятерочку", 500 },
    { "+1000 Аура", 500 },
    { "Открыть семейный ресторан", 500 },
    { "Открыть WB выдачу", 1000 },
    { "Биткоин", 0},
    { "ФПИ Банк", 0}
};
    /// <summary>
    /// English option phrases; they do not line up by index with rusoptions, since the
    /// internet-disconnect entry here has no Russian counterpart, which shifts the following lines.
    /// </summary>
    static List<string> engoptions = new()
    {
        "fight a goose every time you go outside",
        "only be able to jump instead of walking",
        "fight a horse-sized duck once a year",
        "never be able to bend your knees again",
        "always have a rock in your shoe",
        "never be able to take your socks off",
        "every time you sneeze, you teleport 10 meters randomly",
        "always feel like there’s a spider crawling on you",
        "only be able to whisper",
        "only be able to shout",
        "have to do a backflip every time you enter a room",
        "every time you blink, hear the Windows XP startup sound",
        "have your internet randomly disconnect once a day",
        "sneeze uncontrollably every time you see the color red",
        "only be able to use a flip phone forever",
        "never be able to use headphones again",
        "have your thoughts appear as subtitles above your head",
        "randomly switch languages every time you speak",
        "never be able to type the letter 'E' again",
        "see everything in 144p for the rest of your life",
        "have to wear wet socks forever",
        "only be able to eat food with a spoon",
        "every time you hear music, you start dancing uncontrollably",
        "every time you touch water, you scream",
        "be unable to tell the difference between dreams and reality",
        "always walk backward",
        "every door you open makes a loud creaking sound",
        "only be able to communicate through emojis",
        "every time you sneeze, your hair changes color",
        "have to watch the same movie every day for a year",
        "never be able to drink carbonated drinks again",
        "whenever you get a notification, it plays at max volume",
        "every chair you sit on feels slightly wet",
        "never be able to use the letter 'A' when speaking",
        "only be able to move at half speed",
        "everything you touch turns slightly sticky",
        "always have a delay when speaking, like a bad internet connection",
        "every time you laugh, you snort loudly",
        "see people's search history above their heads",
        "only be able to watch movies in reverse",
        "every time you blink, your vision zooms in slightly",
        "never be able to use a computer mouse again",
        "every time you sleep, you dream in an 8-bit game",
        "only be able to eat spicy food",
        "every time you cough, you teleport 1 meter forward",
        "always feel like you have an eyelash in your eye",
        "never be able to walk in a straight line",
        "whenever you drink something, it’s always room temperature",
        "have to say everything twice",
        "have a permanent slow-motion effect on your vision",
        "never be able to see the color blue",
        "every object you pick up feels heavier than it actually is",
        "have a 1% chance to levitate every time you jump",
        "whenever you hear your name, you must do a push-up",
        "have to hum a song constantly",
        "randomly forget how to use basic objects",
        "every time you shake hands, your hands get sweaty",
        "never be able to drink water again",
        "only be able to eat food if it's extremely hot or cold",
        "whenever someone says 'hello', you must do a spin",
        "every time you yawn, your voice becomes deeper for 5 minutes",
        "never be able to wear matching socks",
        "your keyboard randomly swaps two keys every hour",
        "whenever you read something, it slowly fades away",
        "always have to wear sunglasses indoors",
        "every time you write something, it appears mirrored",
        "have a random word censored every time you speak",
        "every time you use a phone, it randomly restarts",
        "only be able to type with your non-dominant hand",
        "whenever you touch glass, it vibrates",
        "always hear static noise in the background",
        "never be able to close your eyes completely",
        "randomly hear your voice from a different direction",
        "every time you type a message, it sends twice",
        "only be able to use technology from 2005",
        "your vision randomly pixelates for 10 seconds every hour",
        "whenever you wear shoes, they squeak loudly",
        "randomly feel like you're falling for no reason",
        "whenever you enter a building, you must clap three times",
        "never be able to use numbers in speech",
        "every time you sneeze, a random object near you disappears",
        "whenever you hear music, it plays at 2x speed",
        "your screen randomly inverts colors for 5 seconds",
        "whenever you get surprised, you jump really high",
    };
    /// <summary>
    /// Russian option phrases; the list differs in length and content from engoptions, so an index
    /// into one says nothing about the other.
    /// </summary>
    static List<string> rusoptions = new()
    {
        "драться с гусем каждый раз, когда выходишь на улицу",
        "мочь только прыгать вместо ходьбы",
        "сражаться с уткой размером с лошадь раз в год",
        "никогда больше не сгибать колени",
        "всегда иметь камешек в ботинке",
        "никогда не снимать носки",
        "каждый раз, когда чихаешь, случайно телепортироваться на 10 метров",
        "всегда чувствовать, будто по тебе ползёт паук",
        "мочь только шептать",
        "мочь только кричать",
        "делать сальто назад каждый раз, когда заходишь в комнату",
        "слышать звук запуска Windows XP каждый раз, когда моргаешь",
        "использовать только кнопочный телефон навсегда",
        "твои мысли появляются как субтитры над головой",
        "случайным образом менять язык каждый раз, когда говоришь",
        "никогда больше не мочь напечатать букву 'Е'",
        "видеть всё в разрешении 144p до конца жизни",
        "всегда носить мокрые носки",
        "есть еду только ложкой",
        "каждый раз, когда слышишь музыку, начинать неконтролируемо танцевать",
        "каждый раз, когда касаешься воды, начинать кричать",
        "не уметь различать сны и реальность",
        "всегда ходить задом наперёд",
        "любая дверь, которую ты открываешь, издаёт громкий скрип",
        "общаться только эмодзи",
        "каждый раз, когда чихаешь, твои волосы меняют цвет",
        "смотреть один и тот же фильм каждый день в течение года",
        "никогда больше не пить газировку",
        "каждое уведомление на телефоне звучит на максимальной громкости",
        "каждый стул, на который ты садишься, кажется чуть мокрым",
        "нельзя использовать букву 'А' в речи",
        "двигаться с половинной скоростью",
        "всё, к чему ты прикасаешься, становится липким",
        "каждое слово ты произносишь с задержкой",
        "каждый раз, когда смеёшься, громко хрюкать",
        "видеть поисковую историю людей у них над головой",
        "смотреть фильмы только в обратном порядке",
        "каждый раз, когда моргаешь, зрение немного приближается",
        "нельзя больше пользоваться компьютерной мышью",
        "каждый раз во сне видеть 8-битный мир",
        "есть только острую пищу",
        "каждый раз, когда кашляешь, телепортироваться на 1 метр вперёд",
        "всегда чувствовать, что в глазу ресница",
        "нельзя больше ходить прямо",
        "любая выпитая жидкость всегда комнатной температуры",
        "всегда повторять всё дважды",
        "видеть мир в замедленном режиме",
        "не видеть синий цвет",
        "каждый предмет, который берёшь, ощущается тяжелее, чем есть",
        "1% шанс левитировать при прыжке",
        "каждый раз, когда слышишь своё имя, делать отжимание",
        "больше никогда не есть пиццу",
        "люди обязаны говорить два раза что-то тебе чтобы ты понял",
        "использовать только технологию 2005 года",
        "ты видешь все пикселизированно на минуту каждый час рандомно",
        "ты можешь спать только 30 минут за один раз, но обязан спать 8 часов в сутки",
        "всегда проигрывать в спорах",
        "тебе щекотно на любое касание (кроме одежды)",
        "когда ты говоришь с человеком ты обязан его потрогать",
        "ты неконтролируемо прыгаешь каждый раз когда тебе страшно",
        "ты никогда не сможешь различать правду и ложь",
        "на 10 минут все хотят убить тебя раз в день",
        "ты обязан делать все четное количество раз",
        "ты обязан делать то что ненавидишь раз в день",
        "любое касание приводит к боли",
        "у тебя раз в 20 минут в рандомном месте начинает безостановочно чесаться на 30 секунд",
        "все люди которых ты любишь исчезают через 1 год",
        "каждый человек которого ты любишь ненавидит тебя",
        "у тебя все падает из рук если не сжать это насколько возможно",
        "все что тебе нравлось делать теперь станет скучным"
    };
    /// <summary>
    /// Pages through commentThreads for one video, 100 threads per request, following nextPageToken
    /// until there is no token, a request fails, or at least 500 comments are collected. The count
    /// is checked only after a whole page, so the result can exceed 500: 499 comments plus a full
    /// page of 100 gives 599.
    /// </summary>
    async Task<List<YouTubeComment>> GetAllComments(string videoId)
    {
        string apiKey = "YOUR_YOUTUBE_API_KEY";
        List<YouTubeComment> comments = new List<YouTubeComment>();
        // An empty token on the first request asks for the first page.
        string nextPageToken = "";

        do
        {
            string url = $"https://www.googleapis.com/youtube/v3/commentThreads?part=snippet&videoId={videoId}&key={apiKey}&maxResults=100&pageToken={nextPageToken}";
            using HttpResponseMessage response = await _httpClient.GetAsync(url);

            // On a failed status the loop stops and the comments gathered so far are returned, not
            // an error.
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine($"API Error: {response.StatusCode}");
                break;
            }

            string responseBody = await response.Content.ReadAsStringAsync();
            using JsonDocument doc = JsonDocument.Parse(responseBody);
            var root = doc.RootElement;

            // GetProperty throws if a field is absent, and nothing in this method catches that, so
            // a thread missing any of the read fields aborts the whole fetch.
            foreach (var item in root.GetProperty("items").EnumerateArray())
            {
                // Every text field except the id comes from the top-level comment's own snippet;
                // replies inside the thread are not read.
                var snippet = item.GetProperty("snippet").GetProperty("topLevelComment").GetProperty("snippet");

                var comment = new YouTubeComment
                {
                    CommentId = item.GetProperty("id").GetString(),
                    VideoId = snippet.GetProperty("videoId").GetString(),
                    TextDisplay = snippet.GetProperty("textDisplay").GetString(),
                    TextOriginal = snippet.GetProperty("textOriginal").GetString(),
                    AuthorName = snippet.GetProperty("authorDisplayName").GetString(),
                    AuthorProfileImageUrl = snippet.GetProperty("authorProfileImageUrl").GetString(),
                    AuthorChannelUrl = snippet.GetProperty("authorChannelUrl").GetString(),
                    AuthorChannelId = snippet.GetProperty("authorChannelId").GetProperty("value").GetString(),
                    CanRate = snippet.GetProperty("canRate").GetBoolean(),
                    ViewerRating = snippet.GetProperty("viewerRating").GetString(),
                    LikeCount = snippet.GetProperty("likeCount").GetInt32(),
                    PublishedAt = DateTime.Parse(snippet.GetProperty("publishedAt").GetString()),
                    UpdatedAt = DateTime.Parse(snippet.GetProperty("updatedAt").GetString())
                };
                comments.Add(comment);
            }

            // A null or empty token ends the loop through the condition below.
            nextPageToken = root.TryGetProperty("nextPageToken", out JsonElement token) ? token.GetString() : null;

        } while (!string.IsNullOrEmpty(nextPageToken) && comments.Count < 500);

        return comments;
    }
    /// <summary>
    /// Holds one top-level comment. CommentId is the thread's id, and the author channel id is read
    /// from a nested value field.
    /// </summary>
    private class YouTubeComment
    {
        public string CommentId { get; set; }
        public string VideoId { get; set; }
        public string TextDisplay { get; set; }
        public string TextOriginal { get; set; }
        public string AuthorName { get; set; }
        public string AuthorProfileImageUrl { get; set; }
        public string AuthorChannelUrl { get; set; }
        public string AuthorChannelId { get; set; }
        public bool CanRate { get; set; }
        /// <summary>
        /// Kept as the raw rating string returned by the API.
        /// </summary>
        public string ViewerRating { get; set; }
        public int LikeCount { get; set; }
        /// <summary>
        /// Both timestamps are parsed with DateTime.Parse and the current culture's rules.
        /// </summary>
        public DateTime PublishedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
