/*
 * Drives the game through a PlayerRun with text commands (click, drag, slide, wait, show) and
 * checks the text that show prints. Open starts a run, unlocks the test menu with TestMenu,
 * switches on toggles such as ShortGames or OverrideGameLock and enters a game. The tests then
 * read item and zone lines with Item, play through DropAll or their own loops, and compare the
 * result panel through Result. Foods.Group and Foods.Share supply each food's zone or nutrient
 * share, so the moves are computed from what is shown. LogTests and PanelTests reuse TestMenu and
 * DropAll.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Eleven clicks in exactly this order unlock the test menu. PanelTests shows that a sequence
    /// which differs from the third click on leaves it hidden.
    /// </summary>
    static readonly string[] unlockSequence = { "Heart", "Heart", "Heart", "Settings", "Settings", "Settings", "Heart", "Heart", "Heart", "Heart", "Settings" };

    /// <summary>On the menu: unlocks the test menu, switches the named toggles on and closes it.</summary>
    internal static void TestMenu(PlayerRun player, params string[] toggles)
    {
        foreach (var target in unlockSequence) player.Do("click " + target);
        // Settings opens the panel that holds ButtonTestManager, which only appears once the
        // sequence has been clicked.
        player.Do("click Settings");
        player.Do("click ButtonTestManager");
        // Each named toggle is clicked once, so naming one twice would switch it back off.
        foreach (var toggle in toggles) player.Do("click " + toggle);
        player.Do("click ButtonClose");
        // This second Settings click closes the panel again. PanelTests reopens it with Settings
        // before it uses ButtonTestManager.
        player.Do("click Settings");
    }

    /// <summary>
    /// Needs a fresh player, since Start leads to the menu where the unlock sequence is clicked.
    /// The game is a button name or its quoted label, for example SugarRush or "Name the Food".
    /// </summary>
    static PlayerRun Open(string game, params string[] toggles)
    {
        var player = new PlayerRun();
        player.Do("click Start");
        TestMenu(player, toggles);
        player.Do("click " + game);
        return player;
    }

    /// <summary>The item that can be picked up, else the first shown.</summary>
    internal static string Item(string shown)
    {
        // An item line with nothing after the name fails none of the anchors and counts as
        // movable, while suffixed lines such as " (fixed)" fail the $. For "item: Milk
        // (fixed)\nitem: Fish" this returns Fish. If every item line has a suffix, the first name
        // is returned, and with no item line at all the result is an empty string.
        var movable = Regex.Match(shown, "^item: (\\S+)$", RegexOptions.Multiline);
        return (movable.Success ? movable : Regex.Match(shown, "^item: (\\S+)", RegexOptions.Multiline)).Groups[1].Value;
    }

    /// <summary>
    /// Drags each food that comes onto the zone that target names for it, until the result panel
    /// shows or max foods are done; returns the last show.
    /// </summary>
    internal static string DropAll(PlayerRun player, string shown, System.Func<string, string> target, int max)
    {
        // ButtonReplay marks the result panel. It is checked before each drag, so a game that ends
        // early stops the loop, and shown is refreshed after every drag. If max is reached first,
        // the returned show holds no result.
        for (int i = 0; i < max && !shown.Contains("ButtonReplay"); i++, shown = player.Do("show"))
            player.Do("drag " + Item(shown) + " " + target(Item(shown)));
        return shown;
    }

    /// <summary>
    /// Takes the stars line and the Accuracy part of the line right after it; ".*" cannot cross a
    /// line break. For "stars: Stars4\ntext: Very good! | Accuracy: 80%" the whole text comes back.
    /// No match gives an empty string, which fails the equality asserts.
    /// </summary>
    static string Result(string shown) => Regex.Match(shown, "stars: (Stars\\d)\ntext: .* \\| (Accuracy: \\d+%)").Value;

    [Fact]
    public void NameTheFoodHitsMissesAndReturnsToTheSpawnPoint()
    {
        using var player = Open("\"Name the Food\"", "ShortGames");
        var shown = player.Do("show");
        var item = Item(shown);
        // Three zones are shown, and one of them is labelled with the current food.
        Assert.Equal(3, Regex.Matches(shown, "^zone: ", RegexOptions.Multiline).Count);
        Assert.Contains("zone: " + item + " ", shown);

        // "-" names no zone, so the food goes back to its spawn point and is still the one
        // offered.
        player.Do("drag " + item + " -");
        Assert.Equal(item, Item(player.Do("show")));

        // The lookahead skips the zone named after the food, so the first other zone is a wrong
        // answer.
        var wrong = Regex.Match(shown, "^zone: (?!" + item + " )(\\S+)", RegexOptions.Multiline).Groups[1].Value;
        player.Do("drag " + item + " " + wrong);
        var missed = player.Do("show");
        Assert.Contains("heart: Sad\narrow: " + item + "\n", missed);
        player.Do("wait 1");

        string last = item;
        // The loop stops as soon as the result panel shows, so six rounds is only an upper bound.
        for (int i = 0; i < 6; i++)
        {
            shown = player.Do("show");
            if (shown.Contains("ButtonReplay")) break;
            last = Item(shown);
            // The right zone carries the food's own name, so food X is dragged onto zone X.
            player.Do("drag " + last + " " + last);
            Assert.Contains("heart: Happy", player.Do("show"));
        }
        // The missed food came back, and one miss in five gives 80%.
        Assert.Equal(item, last);
        Assert.Equal("stars: Stars4\ntext: Very good! | Accuracy: 80%", Result(player.Do("show")));
    }

    [Fact]
    public void FoodSorterPutsFoodsOnTheirGroupsShelfOrInTheBin()
    {
        // Without OverrideGameLock, later games stay disabled, as the progress test shows for
        // Sugar Rush.
        using var player = Open("\"Food Sorter\"", "ShortGames", "OverrideGameLock");
        var shown = player.Do("show");
        foreach (var group in new[] { "Calcium", "VitaminsFibres", "Carbs", "Protein", "LowNutritionFoods", "Trash" })
            Assert.Contains("zone: " + group + " ", shown);
        // Foods.Group names the shelf or the Trash for each food as it comes.
        shown = DropAll(player, shown, Foods.Group, 7);
        Assert.Equal("stars: Stars5\ntext: Perfect! | Accuracy: 100%", Result(shown));
    }

    [Theory]
    [InlineData("SugarRush", "sugar")]
    [InlineData("SaltSeeker", "salt")]
    [InlineData("FatBuster", "fat")]
    public void SliderGamesTakeAGuessWithinTheBand(string game, string nutrient)
    {
        using var player = Open(game, "ShortGames", "OverrideGameLock");
        var shown = player.Do("show");
        for (int i = 0; i < 8 && !shown.Contains("ButtonReplay"); i++, shown = player.Do("show"))
        {
            var share = Foods.Share(Item(shown), nutrient);
            // The first guess is off by more than the band, the others right.
            player.Do("slide HappySlider " + (i == 0 ? share > .5f ? share - .3f : share + .3f : share).ToString(System.Globalization.CultureInfo.InvariantCulture));
            Assert.Contains(i == 0 ? "heart: Sad" : "heart: Happy", player.Do("show"));
            player.Do("wait 1");
        }
        // The round count is not fixed here. One miss in four foods gives 75%, and one miss in
        // five gives 80%.
        Assert.Matches("stars: Stars[34]\ntext: Very good! \\| Accuracy: (75|80)%", Result(shown));
    }

    [Fact]
    public void MasterChefJudgesThePlatesAndTheDay()
    {
        using var player = Open("\"Master Chef\"", "OverrideGameLock");
        player.Do("wait 1");
        // No plate holds food yet, and Done is disabled.
        Assert.Contains("button: ButtonDone \"Done\" (disabled)", player.Do("show"));
        player.Do("drag Apple Plate1");
        player.Do("drag Chicken Plate2");
        player.Do("wait 1");
        var shown = player.Do("show");
        Assert.Matches("zone: Plate1 \"Breakfast / Vitamins and fibres: 100%.*\nitem: Apple\\|0\n", shown);
        // Chicken was dropped on Plate2 without a click on Plate2 first and stays unplaced. For
        // that reason the loop below clicks each plate before it drags onto it.
        Assert.DoesNotContain("Chicken|0", shown);
        Assert.Contains("item: Chicken\n", shown);

        foreach (var (plate, food) in new[] { ("Plate2", "Potato"), ("Plate3", "Fish"), ("Plate4", "Banana"), ("Plate5", "Chips") })
        {
            player.Do("click " + plate);
            player.Do("drag " + food + " " + plate);
        }
        player.Do("click ButtonDone");
        shown = player.Do("show");
        // Per meal 35% vitamins is enough, per day 50% is needed; carbs per day 20 to 30%.
        Assert.Contains("zone: Plate1 \"Vitamins and fibres: 100% <color=#2e8885>Good</color>", shown);
        // With one food per plate, Apple and Banana are 2 of 5 foods, which gives 40%, below the
        // daily 50%. Potato alone is 1 of 5, which gives 20%, inside the carb range.
        Assert.Contains("text: Vitamins and fibres: 40% <color=#ab3433>Too little</color> | Carbohydrates: 20% <color=#2e8885>Good</color>", shown);
        Assert.Contains("stars: Stars2", shown);
    }

    [Fact]
    public void ActivateFillsTheDaysAndScoresTheDaysThatMeetTheNeed()
    {
        using var player = Open("Activate", "OverrideGameLock");
        var shown = player.Do("show");
        // These are heavy 30-minute activities; two of them bring Monday to 100% of the need.
        var strong = Regex.Matches(shown, "^item: ((Hockey|Weight|Dancing|Football|Running|Bandy)30)$", RegexOptions.Multiline);
        // Light activities score nothing; a 30-minute medium one is a quarter of the daily need.
        var weak = Regex.Matches(shown, "^item: ((Chess|Gaming|Nap|Reading|TV)\\d+)$", RegexOptions.Multiline)
            .Concat(Regex.Matches(shown, "^item: ((Shopping|Discgolf|Cycling|Lawnmower|Cooking|Walking)30)$", RegexOptions.Multiline)).ToList();
        // Day 2 is not open yet, so nothing lands in Day2Slot1.
        player.Do("drag " + strong[0].Groups[1] + " Day2Slot1");
        player.Do("wait 1");
        Assert.DoesNotContain("zone: Day2Slot1 \"Morning\"\nitem:", player.Do("show"));
        player.Do("drag " + strong[0].Groups[1] + " Day1Slot1");
        player.Do("drag " + strong[1].Groups[1] + " Day1Slot2");
        player.Do("wait 1");
        // After the day's second activity the next day is chosen, and both of the day's are fixed.
        shown = player.Do("show");
        Assert.Contains("item: " + strong[0].Groups[1] + " (fixed)", shown);
        Assert.Contains("item: " + strong[1].Groups[1] + " (fixed)", shown);
        // weak lists the light activities before the medium ones, so the first picks go to
        // Tuesday.
        player.Do("drag " + weak[0].Groups[1] + " Day2Slot1");
        player.Do("wait 1");
        Assert.Contains("zone: Day2Slot1 \"Morning\"\nitem: " + weak[0].Groups[1] + "\n", player.Do("show"));
        // w counts the weak items used. Days 2 to 5 need eight of them, weak[0] included.
        int w = 1;
        for (int day = 2; day <= 5; day++)
        {
            player.Do("click Day" + day + "Slot1");
            // Day 2 already holds its first slot, so its loop starts at slot 2.
            for (int slot = day == 2 ? 2 : 1; slot <= 2; slot++)
            {
                player.Do("drag " + weak[w++].Groups[1] + " Day" + day + "Slot" + slot);
                player.Do("wait 1");
            }
        }
        player.Do("click ButtonDone");
        shown = player.Do("show");
        Assert.Contains("text: Monday\ntext: 100% of daily need", shown);
        Assert.Contains("text: Tuesday\ntext: 0% of daily need", shown);
        // Only Monday meets the need: one day in five gives 20% accuracy and one star.
        Assert.Contains("stars: Stars1\ntext: Keep trying! | Accuracy: 20%", shown);
    }

    [Fact]
    public void ProgressUnlocksTheNextGameAndTheResultPanelGoesHome()
    {
        // The test menu is not used, so neither ShortGames nor OverrideGameLock is on.
        using var player = new PlayerRun();
        player.Do("click Start");
        player.Do("click \"Name the Food\"");
        // Each food's zone is its own name. The full game exposes 16 foods, as the stats below
        // show, so 20 is a cap and not the limit.
        DropAll(player, player.Do("show"), item => item, 20);
        player.Do("click ButtonHome");
        var shown = player.Do("show");
        // The finished game's speech bubble went with it.
        Assert.Contains("screen: MenuMiniGame\nmusic: ", shown);
        Assert.Contains("button: FoodSorter \"Food Sorter\"\n", shown);
        Assert.Contains("button: SugarRush \"Sugar Rush\" (disabled)", shown);
        var stats = player.Stats("NameTheFood");
        Assert.Equal(16, stats.GetProperty("itemsExposed").GetArrayLength());
        Assert.Equal(5, stats.GetProperty("starCnt").GetInt32());
        Assert.Equal(1, stats.GetProperty("playCnt").GetInt32());
    }
}
