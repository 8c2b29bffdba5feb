/*
 * Lists FoodGroup enum values, either all of them or all except None and Trash.
 */
using UnityEngine;
using System.Collections.Generic;


public class FoodDatabase : MonoBehaviour
{
    public static List<FoodGroup> GetAllFoodGroups()
    {
        List<FoodGroup> result = new List<FoodGroup>();
        // Values come sorted by their numeric value, and the filtered list keeps that order.
        foreach (FoodGroup e in System.Enum.GetValues(typeof(FoodGroup)))
            result.Add(e);
        return result;
    }

    public static List<FoodGroup> GetProperFoodGroups()
    {
        List<FoodGroup> result = new List<FoodGroup>();
        foreach (FoodGroup fg in GetAllFoodGroups())
            switch (fg)
            {

                case FoodGroup.None: break;
                case FoodGroup.Trash: break;
                default: result.Add(fg); break;
            }
        return result;
    }




}
