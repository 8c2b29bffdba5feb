/*
 * Checks the log file that each screen writes under the player's data/log folder, and its replay.
 * PlayFoodSorter gives each test a short perfect Food Sorter session, and Logs lists one screen's
 * files. One test reads the file directly. Another replays it through the test menu's Log Player.
 * The third points a second run at the first run's logs through logdir.txt.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class LogTests
{
    /// <summary>Plays a short Food Sorter session without a miss and goes back to the menu.</summary>
    static void PlayFoodSorter(PlayerRun player)
    {
        player.Do("click Start");
        // Food Sorter needs OverrideGameLock to open on a fresh player.
        GameTests.TestMenu(player, "ShortGames", "OverrideGameLock");
        player.Do("click \"Food Sorter\"");
        GameTests.DropAll(player, player.Do("show"), Foods.Group, 7);
        player.Do("click ButtonHome");
    }

    static string[] Logs(PlayerRun player, string screen)
    {
        var dir = Path.Combine(player.data, "data", "log", screen);
        // A screen that was never opened has no folder, which gives an empty array rather than an
        // exception.
        return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.log") : new string[0];
    }

    [Fact]
    public void EveryScreenWritesItsEventsToALogFile()
    {
        using var player = new PlayerRun();
        PlayFoodSorter(player);
        player.Finish("quit\n");
        // Single requires that one session makes exactly one file.
        var log = File.ReadAllLines(Logs(player, "FoodSorter").Single());
        Assert.Equal("logver:2", log[0]);
        Assert.StartsWith("ScreenBase+LogEvent{", log[1]);
        Assert.Contains("\"eventName\":\"start\",\"src\":\"FoodSorter\"", log[1]);
        foreach (var evt in new[] { "Draggable\\+LogEvent\\{.*\"eventName\":\"beginDrag\"", "\"eventName\":\"dropZoneEnter\"", "^Task\\{.*\"successful\":true",
            "^SortTheFood\\+DropEvent\\{.*\"eventName\":\"Hit\"", "\"eventName\":\"startPlaying\"", "\"eventName\":\"result\".*starCnt\\\\\":5", "\"eventName\":\"close\"" })
            Assert.True(log.Any(line => Regex.IsMatch(line, evt)), evt);
        Assert.Single(Logs(player, "MenuMiniGame"));
    }

    [Fact]
    public void APlayedGameReplaysToItsResultWithoutChangingProgress()
    {
        using var player = new PlayerRun();
        PlayFoodSorter(player);
        // The state is saved before the replay so the end can check that it is unchanged.
        var state = player.State;
        // The test menu is still unlocked from PlayFoodSorter, so Settings leads straight to
        // ButtonTestManager.
        player.Do("click Settings");
        player.Do("click ButtonTestManager");
        player.Do("click LogPlayer");
        var shown = player.Do("show");
        // Each screen name is followed by its log files, as buttons labelled with date and time.
        // Only Food Sorter has one.
        Assert.Matches("text: NameTheFood\ntext: FoodSorter\nbutton: File\\(Clone\\) \"\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d:\\d\\d\"\ntext: SugarRush", shown);
        var file = Regex.Match(shown, "button: File\\(Clone\\) (\"[^\"]+\")").Groups[1].Value;

        player.Do("click " + file);
        shown = player.Do("show");
        Assert.Contains("screen: FoodSorter", shown);
        // The replay shows speed buttons and no result panel yet.
        Assert.Contains("button: 16 \"Play x16\"", shown);
        Assert.DoesNotContain("ButtonReplay", shown);
        // After Result and a two-second wait, the replay shows the original result and a duration
        // in seconds.
        player.Do("click Result");
        player.Do("wait 2");
        shown = player.Do("show");
        Assert.Contains("stars: Stars5\ntext: Perfect! | Accuracy: 100%", shown);
        Assert.Matches("text: \\d+\\.\\d\\d s", shown);

        // Escape removes the playback controls.
        player.Do("key escape");
        Assert.DoesNotContain("Play x1", player.Do("show"));
        // Going home during a replay leaves no playback controls and no log of the replayed screen.
        player.Do("click " + file);
        // The output of the ButtonHome click is checked for exception text.
        Assert.DoesNotContain("Exception", player.Do("click ButtonHome"));
        shown = player.Do("show");
        Assert.Contains("screen: MenuMiniGame", shown);
        Assert.DoesNotContain("TimeSlider", shown);
        Assert.Equal(state, player.State);
        // The replay wrote no log, and a real start adds the second.
        Assert.Single(Logs(player, "FoodSorter"));
        player.Do("click \"Food Sorter\"");
        Assert.Equal(2, Logs(player, "FoodSorter").Length);
    }

    [Fact]
    public void ExternalLogsOpenInTheLogPlayerAndGoingHomeQuits()
    {
        string logs;
        using (var first = new PlayerRun())
        {
            PlayFoodSorter(first);
            first.Finish("quit\n");
            logs = Path.Combine(first.data, "data", "log");
        }
        var work = PlayerRun.NewWorkDir();
        // Written as a text editor saves it, with a newline at the end.
        File.WriteAllText(Path.Combine(work, "logdir.txt"), logs + "\n");
        // A working directory holding logdir.txt makes the run start in LogPlayback, which lists
        // those logs.
        using var player = new PlayerRun(workDir: work);
        var shown = player.Do("show");
        Assert.Contains("screen: LogPlayback", shown);
        Assert.Matches("text: FoodSorter\nbutton: File\\(Clone\\)", shown);
        // "> show" is missing from the output, because going home from this Log Player ends the
        // run before the show command.
        Assert.DoesNotContain("> show", player.Finish("click Settings\nclick ButtonHome\nshow\n"));
    }
}
