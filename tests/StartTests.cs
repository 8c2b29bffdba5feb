using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartsOnTheStartScreenOpensTheMenuAndKeepsProgressAcrossStarts()
    {
        var data = PlayerRun.NewDataDir();
        var first = PlayerRun.Run(data, "show\nclick Start\nshow\nkey escape\nshow\nkey escape\nshow\n");
        Assert.Contains("screen: StartScreen\nbubble: Hi! I am your heart.", first);
        Assert.Matches("screen: MenuMiniGame\n(.*\n)*button: NameTheFood \"Name the Food\"\nbutton: FoodSorter \"Food Sorter\" \\(disabled\\)\n"
            + "button: SugarRush .*\\(disabled\\)\nbutton: SaltSeeker .*\\(disabled\\)\nbutton: FatBuster .*\\(disabled\\)\n"
            + "button: MasterChef .*\\(disabled\\)\nbutton: Activate .*\\(disabled\\)\n", first);
        Assert.Contains("> key escape\n> show\nscreen: StartScreen", first);
        // Escape on the start screen quits: the last show is never run.
        Assert.Equal(3, Regex.Matches(first, "> show").Count);

        var id = Regex.Match(File.ReadAllText(Path.Combine(data, "data", "gamestate.json")), "\"playerId\": \"(\\w*)\"").Groups[1].Value;
        var second = PlayerRun.Run(data, "show\nquit\n");
        Assert.Contains("bubble: Welcome back!", second);
        var state = File.ReadAllText(Path.Combine(data, "data", "gamestate.json"));
        Assert.Matches("\"typeName\": \"StartScreen\",\\s+\"viewCnt\": 2", state);
        Assert.Contains("\"playerId\": \"" + id + "\"", state);
    }
}
