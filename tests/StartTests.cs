/*
 * Runs the player twice on one data folder: the first run checks the start screen, the menu and
 * escape, then notes the player id; the second checks the returning greeting and that the id and
 * start-screen count carried over.
 */
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartsOnTheStartScreenOpensTheMenuAndKeepsProgressAcrossStarts()
    {
        string data, id;
        using (var player = new PlayerRun())
        {
            data = player.data;
            Assert.Contains("screen: StartScreen\nbubble: Hi! I am your heart.", player.Do("show"));
            player.Do("click Start");
            // Only Name the Food is enabled; the six buttons after it must be listed disabled, in
            // this order.
            Assert.Matches("screen: MenuMiniGame\n(.*\n)*button: NameTheFood \"Name the Food\"\nbutton: FoodSorter \"Food Sorter\" \\(disabled\\)\n"
                + "button: SugarRush .*\\(disabled\\)\nbutton: SaltSeeker .*\\(disabled\\)\nbutton: FatBuster .*\\(disabled\\)\n"
                + "button: MasterChef .*\\(disabled\\)\nbutton: Activate .*\\(disabled\\)\n", player.Do("show"));
            player.Do("key escape");
            Assert.Contains("screen: StartScreen", player.Do("show"));
            // Escape on the start screen quits: the show after it is never run.
            Assert.DoesNotContain("> show", player.Finish("key escape\nshow\n"));
            id = Regex.Match(player.State, "\"playerId\": \"(\\w*)\"").Groups[1].Value;
        }
        using (var player = new PlayerRun(data))
        {
            Assert.Contains("bubble: Welcome back!", player.Do("show"));
            player.Finish("quit\n");
            // Two views, one from each run.
            Assert.Matches("\"typeName\": \"StartScreen\",\\s+\"viewCnt\": 2", player.State);
            Assert.Contains("\"playerId\": \"" + id + "\"", player.State);
        }
    }
}
