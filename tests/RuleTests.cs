/*
 * Checks rules of the games: verdicts and slider answers are tested directly on engine objects,
 * and food order by driving the whole player through three Name the Food sessions and reading its
 * saved exposure counts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class RuleTests
{
    /// <summary>
    /// Builds one result row for a food group, either per meal or per day, sets its percent and
    /// count, and returns the verdict it computes.
    /// </summary>
    static MCResultItem.Verdict Verdict(FoodGroup group, bool perDay, int percent, int cnt = 0)
    {
        var item = new MCResultItem(group, perDay);
        item.percent = percent;
        item.cnt = cnt;
        return item.GetVerdict();
    }

    [Fact]
    public void MasterChefVerdictRangesDifferPerMealAndPerDay()
    {
        Assert.Equal(MCResultItem.Verdict.Ok, Verdict(FoodGroup.VitaminsFibres, false, 35));
        Assert.Equal(MCResultItem.Verdict.Low, Verdict(FoodGroup.VitaminsFibres, true, 49));
        Assert.Equal(MCResultItem.Verdict.Ok, Verdict(FoodGroup.Carbs, false, 40));
        Assert.Equal(MCResultItem.Verdict.High, Verdict(FoodGroup.Carbs, true, 31));
        Assert.Equal(MCResultItem.Verdict.Low, Verdict(FoodGroup.Protein, true, 19));
        // Same group, percent and count as the next line; only the per-day flag turns High into
        // Ok.
        Assert.Equal(MCResultItem.Verdict.High, Verdict(FoodGroup.LowNutritionFoods, false, 0, 2));
        Assert.Equal(MCResultItem.Verdict.Ok, Verdict(FoodGroup.LowNutritionFoods, true, 0, 2));
        Assert.Equal(MCResultItem.Verdict.None, Verdict(FoodGroup.Calcium, false, 100));
    }

    /// <summary>
    /// Subclass that reaches the answer check without playing a round, by setting the correct
    /// answer and the slider by hand.
    /// </summary>
    class BandProbe : ContentFractionGame
    {
        public bool Evaluate(float answer, float correct)
        {
            correctAnswer = correct;
            slider.value = answer;
            return EvaluateAnswer();
        }
    }

    [Fact]
    public void SliderGuessesCountWithinATenthAndMoreLooselyNearNothing()
    {
        var go = new GameObject("BandProbe");
        var probe = go.AddComponent<BandProbe>();
        probe.slider = go.AddComponent<HappySlider>();
        probe.slider.slider = go.AddComponent<Slider>();
        // With the answer at .5, .59 passes while .61 and .39 fail; near .01 the band still
        // reaches .09 and stops before .11, whichever side holds the guess.
        Assert.True(probe.Evaluate(.59f, .5f));
        Assert.False(probe.Evaluate(.61f, .5f));
        Assert.False(probe.Evaluate(.39f, .5f));
        Assert.True(probe.Evaluate(.09f, .01f));
        Assert.False(probe.Evaluate(.11f, .01f));
        Assert.True(probe.Evaluate(.01f, .09f));
        Assert.False(probe.Evaluate(.01f, .11f));
        Object.DestroyImmediate(go);
    }

    [Fact]
    public void TheLeastShownFoodsComeFirstAcrossSessions()
    {
        using var player = new PlayerRun();
        player.Do("click Start");
        GameTests.TestMenu(player, "ShortGames");
        player.Do("click \"Name the Food\"");
        for (int session = 0; session < 3; session++)
        {
            GameTests.DropAll(player, player.Do("show"), item => item, 6);
            if (session < 2)
            {
                player.Do("click Replay");
                Assert.Contains("screen: NameTheFood\nbubble: Drag the food to its name.", player.Do("show"));
            }
        }
        // Three sessions of five show fifteen different foods of sixteen.
        var counts = player.Stats("NameTheFood").GetProperty("itemsExposeCnt").EnumerateArray().Select(c => c.GetInt32()).ToList();
        // Fifteen counts all equal to one mean no food was repeated across the three sessions.
        Assert.Equal(15, counts.Count);
        Assert.All(counts, c => Assert.Equal(1, c));
    }
}
