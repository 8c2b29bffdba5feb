/*
 * Runs a sorting game in which food items are dragged onto shelves labelled with food groups. Each
 * drop zone under the rack gets a distinct random group and is renamed after it, so IsMatch
 * compares an item's group with the zone name. On rebuild the items are reordered so that groups
 * alternate in the container.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TMPro;

public class FoodSorter : SortTheFood {
  public override bool HandlesFoodItemData(FoodItemData fid) {
    // Items whose group is FoodGroup.None are excluded even when the base game would accept them.
    return base.HandlesFoodItemData(fid) && fid.foodGroup != FoodGroup.None;
  }

  public override void OnRebuilt() {
    base.OnRebuilt();
    InitShelves();

    List<List<FoodItem>> buckets = new List<List<FoodItem>>();
    FoodItem[] fis = foodItemContainer.GetComponentsInChildren<FoodItem>();
    foreach (FoodGroup fg in FoodDatabase.GetAllFoodGroups()) {
      List<FoodItem> bucket = new List<FoodItem>();
      foreach (FoodItem fi in fis) if (fi.foodGroup == fg) bucket.Add(fi);
      buckets.Add(bucket);
    }

    // Round-robin: each pass moves the first item of every bucket to the end, so groups A with two
    // items and B with one end up as A1, B1, A2; the loop stops once every bucket is empty.
    bool done = false;
    while (!done) {
      done = true;
      foreach (List<FoodItem> bucket in buckets) {
        if (bucket.Count > 0) {
          FoodItem fi = bucket[0];
          bucket.Remove(fi);
          fi.transform.SetAsLastSibling();
        }
        done &= bucket.Count == 0;
      }
    }

    Utils.GetChildComponentByName<TextMeshProUGUI>(this, "TrashBinText").text = GameControl.language.trashBinText;
  }

  override protected void Start() {
    base.Start();
    InitShelves();
  }

  public void InitShelves() {
    STFDropZone[] dropZones = GetComponentInChildren<STFRack>().GetComponentsInChildren<STFDropZone>();
    List<FoodGroup> groups = FoodDatabase.GetProperFoodGroups();
    bool randomPlacement = true;
    foreach (STFDropZone dropZone in dropZones) {
      FoodGroup group = groups[randomPlacement ? Random.Range(0, groups.Count) : 0];
      // Removing the pick keeps every shelf's group distinct.
      groups.Remove(group);
      dropZone.name = group.ToString();
      dropZone.SetText(GameControl.language.GetFoodGroupName(group));
    }
  }

  protected override bool IsMatch(FoodItem fi, STFDropZone dropZone) {
    return fi.foodGroup.ToString() == dropZone.name;
  }
}
