using UnityEngine;

public class FatBuster : ContentFractionGame
{
    /// <summary>
    /// This game measures the fat share of the food's weight.
    /// </summary>
    protected override NutritionValue GetNutritionValue(FoodItem fi)
    {
        return fi.data.fat;
    }
}
