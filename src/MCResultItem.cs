/*
 * Judges one food group within a set of food items, either by its percentage share or by its raw
 * count, against limits that differ for a single meal and for a whole day. MCResultSet fills cnt
 * and percent, and the verdict is recomputed from them on every query.
 */
using System;
using UnityEngine;

[Serializable]
public class MCResultItem {
    public int cnt, percent;
    private FoodGroup foodGroup;
    private Range percentRange, countRange;
    private bool perDay;

    public enum Verdict {None, Ok, Low, High}

    public FoodGroup GetFoodGroup() {
        return foodGroup;
    }

    [SerializeField] string foodGroupStr = "";
    [SerializeField] string verdictStr = "";

    /// <summary>
    /// Copies the group and verdict into serialized strings, since JsonUtility skips the private
    /// fields and the computed verdict.
    /// </summary>
    public void AssignLoggableVars() {
        foodGroupStr = Enum.GetName(typeof(FoodGroup), foodGroup);
        verdictStr = Enum.GetName(typeof(Verdict), GetVerdict());
    }

    /// <summary>
    /// Both limits are inclusive: a value equal to min or max counts as Ok.
    /// </summary>
    private class Range {
        public float min, max;
        public Range(float min, float max) {
            this.min = min;
            this.max = max;
        }
        public Verdict GetVerdict(float val) {
            if (val < min) {
                return Verdict.Low;
            } else if (val > max) {
                return Verdict.High;
            }  else {
                return Verdict.Ok;
            }
        }
    }

    public MCResultItem(FoodGroup fg, bool perDay) {
        this.foodGroup = fg;
        this.perDay = perDay;

        // Only these four groups get a range; any other group keeps both ranges null and its
        // verdict is None. Example: Carbs at 33% is High for a day (20–30) but Ok for one meal
        // (15–40), and two low-nutrition items are High on one meal but Ok for a day.
        if (fg == FoodGroup.VitaminsFibres) {
            percentRange = new Range(perDay? 50 : 35, 100);
        } else if (fg == FoodGroup.Carbs || fg == FoodGroup.Protein) {
            percentRange = new Range(perDay? 20 : 15, perDay? 30 : 40);
        } else if (fg == FoodGroup.LowNutritionFoods) {
            countRange = new Range(0, perDay? 2 : 1);
        } 
    }

    public Verdict GetVerdict() {

        if (percentRange != null) {
            return percentRange.GetVerdict(percent);
        } else if (countRange != null) {
            return countRange.GetVerdict(cnt);
        }

        return Verdict.None;

    }

    public bool hasVerdict { get {
        return GetVerdict() != Verdict.None; }
    }

    public string prettyParamName {
        get {return GameControl.language.GetFoodGroupName(foodGroup);}
    }

    public string prettyVerdict {
        get {return GameControl.language.GetMCPlateVerdict(GetVerdict());}
    }

    public bool verdictOk {
        get {return GetVerdict() == Verdict.Ok;}
    }

}
