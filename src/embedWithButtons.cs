/*
 * Builds Discord message parts: an embed with title, description and color, and a set of buttons
 * from label, custom id and style tuples; the two methods share no state.
 */
using Discord;

public class EmbedWithButtons
{
    // Returns a customizable embed
    public static Embed GetEmbed(
        string title = "Example Embed",
        string description = "Click a button below!",
        Color? color = null)
    {
        return new EmbedBuilder()
            .WithTitle(title)
            .WithDescription(description)
            .WithColor(color ?? Color.Blue)
            .Build();
    }

    // Returns customizable buttons
    // buttons: array of (label, customId, style)
    public static MessageComponent GetButtons(
        params (string label, string customId, ButtonStyle style)[] buttons)
    {
        var componentBuilder = new ComponentBuilder();
        // Buttons are added in the order given.
        foreach (var (label, customId, style) in buttons)
        {
            // The custom id is the value Discord reports back when this button is clicked.
            componentBuilder.WithButton(new ButtonBuilder()
                .WithLabel(label)
                .WithStyle(style)
                .WithCustomId(customId));
        }
        return componentBuilder.Build();
    }
}
