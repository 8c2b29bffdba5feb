/*
 * Runs the content-fraction slider game on each food's sugar share by returning its sugar
 * nutrition value.
 */
using UnityEngine;

public class SugarRush : ContentFractionGame
{
    protected override NutritionValue GetNutritionValue(FoodItem fi)
    {
        return fi.data.sugar;
    }
}
