/*
 * Counts food items per food group and turns the counts into integer percentages, keeping one
 * MCResultItem for every FoodGroup value whether or not any item belongs to it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MCResultSet {
    public List<MCResultItem> resultItems = new List<MCResultItem>();

    public MCResultSet(FoodItem[] fis, bool perDay) {
        
        foreach (FoodGroup fg in Enum.GetValues (typeof(FoodGroup)) as FoodGroup[]) {
            var ri = new MCResultItem(fg, perDay);
            resultItems.Add(ri);
        }

        // With no items, every count and percent stays 0, which also avoids dividing by zero
        // below.
        if(fis.Length == 0) return;

        foreach (var fi in fis) {
            Find(fi.foodGroup).cnt++;
        }
        foreach (var ri in resultItems) {
            // Integer division truncates: 1 carb among 3 items gives 33.
            ri.percent = 100 * ri.cnt / fis.Length;
        }
    }

    public MCResultItem Find(FoodGroup fg) {
        foreach (var ri in resultItems) {
            if (ri.GetFoodGroup() == fg) {
                return ri;
            }
        }
        return null;
    }

    public void AssignLoggableVars() {
        foreach (MCResultItem ri in resultItems) {
            ri.AssignLoggableVars();
        }
    }
}
