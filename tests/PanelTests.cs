/*
 * Checks the Journal, the Settings panel and the test menu through PlayerRun text commands, and
 * what each leaves in the saved state that player.State returns. GameTests.TestMenu unlocks the
 * test menu. The last test first clicks a wrong sequence to show that it does not unlock.
 */
using Xunit;

public class PanelTests
{
    [Fact]
    public void TheJournalOpensOnTheGamesChapterAndCountsChapterViews()
    {
        using var player = new PlayerRun();
        player.Do("click Start");
        GameTests.TestMenu(player, "OverrideGameLock");
        // Opened from Sugar Rush, the Journal starts on the Sugar chapter.
        player.Do("click \"Sugar Rush\"");
        player.Do("click Journal");
        var shown = player.Do("show");
        Assert.Contains("screen: Journal", shown);
        Assert.Contains("button: About the journal \"About the journal\"\nbutton: Food groups \"Food groups\"\nbutton: Sugar \"Sugar\"\n"
            + "button: Salt \"Salt\"\nbutton: Fat \"Fat\"\nbutton: Meals \"Meals\"\nbutton: Exercise \"Exercise\"\n", shown);
        Assert.Contains("text: Sugar gives quick energy", shown);
        // The chapter opens at the top of its text; Down scrolls to the bottom and Up back.
        Assert.DoesNotContain("ButtonUp", shown);
        player.Do("click ButtonDown");
        shown = player.Do("show");
        Assert.Contains("button: ButtonUp", shown);
        Assert.DoesNotContain("ButtonDown", shown);
        player.Do("click ButtonUp");
        shown = player.Do("show");
        Assert.Contains("button: ButtonDown", shown);
        Assert.DoesNotContain("ButtonUp", shown);
        Assert.Contains("button: ButtonJournalClose", shown);
        // While the Journal is open, its close button takes the place of ButtonJournal.
        Assert.DoesNotContain("button: ButtonJournal \"", shown);
        player.Do("click Fat");
        Assert.Contains("text: Fat stores energy.", player.Do("show"));
        player.Do("click ButtonJournalClose");
        shown = player.Do("show");
        Assert.Contains("screen: SugarRush", shown);
        Assert.Contains("button: ButtonJournal \"Journal\"", shown);
        // Chapter views are counted under game names: Sugar as SugarRush and Fat as FatBuster,
        // once each.
        Assert.Matches("\"journalStats\": \\{[^}]*\"itemsExposed\": \\[\\s*\"SugarRush\",\\s*\"FatBuster\"\\s*\\],\\s*\"itemsExposeCnt\": \\[\\s*1,\\s*1\\s*\\]", player.State);
    }

    [Fact]
    public void SettingsSwitchMusicAndSoundShowTheInfoAndGoHome()
    {
        using var player = new PlayerRun();
        player.Do("click Start");
        player.Do("click Settings");
        var shown = player.Do("show");
        // Before the unlock, Settings offers the upload but not the test menu.
        Assert.Contains("button: ButtonUpload", shown);
        Assert.DoesNotContain("ButtonTestManager", shown);
        player.Do("click ButtonMusic");
        player.Do("click ButtonSfx");
        shown = player.Do("show");
        Assert.Contains("music: off", shown);
        Assert.Contains("button: ButtonSfx \"Sound\" off\nbutton: ButtonMusic \"Music\" off", shown);
        // Both switches are saved to the state straight away.
        Assert.Contains("\"music\": false,\n    \"sfx\": false", player.State);
        player.Do("click ButtonMusic");
        // With music back on, the menu track plays again.
        Assert.Contains("music: MusicMenu", player.Do("show"));

        player.Do("click ButtonInfo");
        // The info text holds the player id (L and four word characters), the credits, and the
        // version with the graphic alternative. A new PlayerRun uses AltA.
        Assert.Matches("text: <align=center><size=150%>Player: L\\w{4} \\| .*<b>Design</b> \\| Ada Lind \\| Bo Berg \\| Cy Dahl.*App version: 1\\.0, AltA</align>", player.Do("show"));
        player.Do("click OK");
        Assert.DoesNotContain("Player: L", player.Do("show"));

        player.Do("click \"Name the Food\"");
        Assert.Contains("music: MusicMiniGame", player.Do("show"));
        player.Do("click ButtonHome");
        Assert.Contains("screen: MenuMiniGame\n", player.Do("show"));
    }

    [Fact]
    public void TheTestMenuUnlocksOnlyByTheSequenceAndResetKeepsThePlayerId()
    {
        using var player = new PlayerRun();
        player.Do("click Start");
        // This sequence differs from the unlock sequence at the third click, so the test menu
        // stays hidden.
        foreach (var target in new[] { "Heart", "Heart", "Settings", "Settings", "Settings", "Heart", "Heart", "Heart", "Heart", "Settings", "Settings" })
            player.Do("click " + target);
        Assert.DoesNotContain("ButtonTestManager", player.Do("show"));
        player.Do("click Settings");
        GameTests.TestMenu(player);
        player.Do("click Settings");
        player.Do("click ButtonTestManager");
        Assert.Contains("button: ResetGameState \"Reset gamestate\"\nbutton: LogPlayer \"Log Player\"\ntoggle: ShortGames", player.Do("show"));

        player.Do("click ButtonInfo");
        player.Do("click OK");
        // The player id is read before any reset so it can be compared afterwards.
        var id = System.Text.RegularExpressions.Regex.Match(player.State, "\"playerId\": \"(L\\w{4})\"").Groups[1].Value;
        Assert.NotEqual("", id);
        player.Do("click ResetGameState");
        player.Do("click Cancel");
        // Cancel leaves the state as it was, and the menu's view count is still 1.
        Assert.Contains("\"typeName\": \"MenuMiniGame\",\n      \"viewCnt\": 1", player.State);

        // Escape closes the newest dialog first, then the test menu, and only then the screen.
        player.Do("click ResetGameState");
        player.Do("key escape");
        var shown = player.Do("show");
        Assert.DoesNotContain("Do you want to reset", shown);
        Assert.Contains("Reset gamestate", shown);
        player.Do("key escape");
        shown = player.Do("show");
        Assert.Contains("screen: MenuMiniGame", shown);
        Assert.DoesNotContain("Reset gamestate", shown);

        player.Do("click Journal");
        player.Do("click Fat");
        player.Do("click ButtonJournalClose");
        // Viewing the Fat chapter records FatBuster in the state.
        Assert.Contains("FatBuster", player.State);
        player.Do("click ButtonTestManager");
        player.Do("click ResetGameState");
        // OK clears view counts and journal stats but keeps the player id.
        player.Do("click OK");
        Assert.DoesNotContain("\"viewCnt\": 1", player.State);
        Assert.DoesNotContain("FatBuster", player.State);
        Assert.Contains("\"playerId\": \"" + id + "\"", player.State);
    }
}
