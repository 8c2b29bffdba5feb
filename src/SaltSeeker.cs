using UnityEngine;

public class SaltSeeker : ContentFractionGame
{
    /// <summary>
    /// This game measures the salt share of the food's weight.
    /// </summary>
    protected override NutritionValue GetNutritionValue(FoodItem fi)
    {
        return fi.data.salt;
    }
}
