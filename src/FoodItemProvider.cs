/*
 * Chooses and hands out the food items for one session of a FoodGame, favouring the ones the
 * player has seen least. The constructor ranks every FoodItem under the game's container by its
 * exposure count from the game stats, fills the session from the lowest counts upward and shuffles
 * it. GetNext pops items and raises an item's exposure count the first time it is served; OnMiss
 * marks the current item as problematic and puts it back, which lowers accurracy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FoodItemProvider
{
    //===============================================================================
    private class EncounterData
    {
        public FoodItem foodItem;
        public int cnt;
    }


    //===============================================================================
    private int itemCnt;
    private FoodItem curItem;
    private MiniGameStats gameStats;

    private List<EncounterData> GetOrderedEncounterDatas(MiniGameStats gameStats, FoodItem[] foodItems)
    {
        //===============================================================================
        List<EncounterData> result = new List<EncounterData>();
        foreach (FoodItem fi in foodItems)
            result.Add(new EncounterData() {foodItem = fi, cnt = gameStats.GetItemExposeCnt(fi)});

        result.Sort(delegate (EncounterData x, EncounterData y) 
        {
            // Sorts ascending by exposure count.
            return x.cnt - y.cnt;
        
        });

        return result;
    }

    //===============================================================================
    private List<FoodItem> GetFoodItemsByEncounterCnt(List<EncounterData> edList, int cnt)
    {
        List<FoodItem> result = new List<FoodItem>();
        foreach (EncounterData ed in edList)
        {
            if (ed.cnt == cnt)
                result.Add(ed.foodItem);
        }
        return result;
    }

    //===============================================================================
    private List<FoodItem> remainingItems = new List<FoodItem>();
    private List<FoodItem> problematicItems = new List<FoodItem>();
    private List<FoodItem> encounteredItems = new List<FoodItem>();

    //===============================================================================
    public FoodItemProvider(FoodGame foodGame)
    {
        //===============================================================================
        gameStats = foodGame.gameStats;
        List<EncounterData> eds = GetOrderedEncounterDatas(gameStats, foodGame.foodItemContainer.GetComponentsInChildren<FoodItem>());

        int numFoodItemsPerSession = GameControl.GetNumberOfFoodItemsPerSession(foodGame);

        // Needs at least one FoodItem, since the first and last entries are read.
        int minExposeCnt = eds[0].cnt;
        int maxExposeCnt = eds[eds.Count - 1].cnt;
        bool done = false;

        // E.g. counts A0, B0, C1, D2 and a session of 3: count 0 adds A and B in random order,
        // count 1 adds C, and the check at D sets done, so D is left out.
        for (int exposeCnt = minExposeCnt; exposeCnt <= maxExposeCnt && !done; exposeCnt++)
        {
            List<FoodItem> fis = GetFoodItemsByEncounterCnt(eds, exposeCnt);
            foreach (FoodItem fi in Utils.Randomize<FoodItem>(fis))
            {
                done = remainingItems.Count >= numFoodItemsPerSession;
                if (!done)
                    remainingItems.Add(fi);
            }
        }

        remainingItems = Utils.Randomize<FoodItem>(remainingItems);

        // Remembered so accurracy divides by the session size even after items are served.
        itemCnt = remainingItems.Count;
    }

    //===============================================================================
    public FoodItem GetNext()
    {
        // Gives null once the queue is empty.
        curItem = done ? null : remainingItems[0];
        if (curItem) {
            remainingItems.Remove(curItem);

            // An item served again after a miss raises its exposure count only once.
            if (!encounteredItems.Contains(curItem))
            {
                encounteredItems.Add(curItem);
                gameStats.IncreaseItemExposeCnt(curItem);
            }
        }
        return curItem;
    }

    //===============================================================================
    public bool done { get { return remainingItems.Count == 0; } }
    /// <summary>
    /// Each missed item counts once however often it is missed, e.g. 2 missed of 10 gives 0.8.
    /// </summary>
    public float accurracy { get { return 1f - ((float)problematicItems.Count / itemCnt); } }

    //===============================================================================
    // This is called when an encounter was interupted before the MiniGame was completed.
    public void Restash()
    {
        // Appends, so the item comes back after all items still waiting.
        remainingItems.Add(curItem);
    }


    //===============================================================================
    public void OnMiss()
    {
        //===============================================================================
        if (!problematicItems.Contains(curItem))
            problematicItems.Add(curItem);
        Restash();
    }
}
