/*
 * Holds the nutrition facts and game membership for one food as a ScriptableObject asset, plus a
 * nutrient record type whose values default to -1.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


[Serializable] public class NutritionValue
{
    public string name;
    public float fractionOfWeight = -1;
    public float contentGrams = -1;
}


public class FoodItemData : ScriptableObject
{

    private static readonly string assetDir = "Assets/Resources/FoodDatas/";

    [NotEditable] public string prettyName;
    [NotEditable] public FoodGroup foodGroup;
    [NotEditable] public NutritionValue sugar;
    [NotEditable] public NutritionValue fat;
    [NotEditable] public NutritionValue salt;
    [NotEditable] public float kcalPer100g;
    [NotEditable] public float depictedWeight = 100;
    [NotEditable] public List<string> inMiniGames = new List<string>();
    [NotEditable] public string sfxPickup = "";
    [NotEditable] public bool scaleDown = false;

    //-----------------
    public bool IsInMiniGame (MiniGame minigame)
    {
        // Compares against the minigame's class name, e.g. a SugarRush instance matches the entry
        // "SugarRush".
        return inMiniGames.Contains(minigame.GetType().Name);
    }

    //-----------------
    public static List<FoodItemData> GetInstances()
    {
        // Returns every loaded instance, including ones not in the scene.
        FoodItemData[] foodDatas = Resources.FindObjectsOfTypeAll<FoodItemData>();
        return new List<FoodItemData>(foodDatas);

    }

}
