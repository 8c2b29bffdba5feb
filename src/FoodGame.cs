using System.Collections.Generic;
using UnityEngine;

public class FoodGame : MiniGame {
    public FoodItemContainer foodItemContainer;

    /// <summary>
    /// Where each food item was before the first playback, so later playbacks start from the same
    /// places.
    /// </summary>
    protected class FoodItemPlace {
        public FoodItem item;
        public Transform parent;
        public Vector3 localPosition, localScale;
        public bool active;
    }
    protected List<FoodItemPlace> playbackOriginalFoodItems;

    public virtual bool HandlesFoodItemData(FoodItemData fid) {
        return fid.IsInMiniGame(this);
    }

    /// <summary>
    /// Fills the container with one item per handled food before the subclasses and the components
    /// are set up, since both look the items up there.
    /// </summary>
    public override void Rebuild() {
        foodItemContainer = GetComponentInChildren<FoodItemContainer>(true);
        Utils.RemoveAllChildren(foodItemContainer);

        foreach (FoodItemData fid in FoodItemData.GetInstances()) {
            if (HandlesFoodItemData(fid)) {
                FoodItem fi = FoodItem.CreateInstance(fid.name);
                fi.transform.SetParent(foodItemContainer.transform);
            }
        }

        OnRebuilt();
        base.Rebuild();
    }

    public virtual void OnRebuilt() { }

    public virtual FoodItem GetFoodItem(string name) {
        return this.GetChildComponentByName<FoodItem>(name, true);
    }

    /// <summary>
    /// Lays the items out in rows of ten so they can all be seen in the editor.
    /// </summary>
    public void ArrangeItemsForEditorOverview() {
        FoodItem[] fis = foodItemContainer.GetComponentsInChildren<FoodItem>(true);
        for (int i = 0; i < fis.Length; i++) {
            fis[i].transform.localPosition = new Vector3((i % 10) * 150, -(i / 10) * 150, 0);
        }
    }

    public override void SetGraphicAlternative(GraphicAlternative alt) {
        base.SetGraphicAlternative(alt);
        foreach (FoodItem fi in GetComponentsInChildren<FoodItem>(true)) {
            fi.SetGraphicAlternative(alt);
        }
    }

    public override bool HandlePlaybackEvent(LogEventBase logEvent) {
        if (logEvent is Draggable.LogEvent evt) {
            FoodItem fi = GetFoodItem(evt.src);
            if (fi) return fi.HandlePlaybackEvent(evt);
        }
        return base.HandlePlaybackEvent(logEvent);
    }

    public override void PreparePlayback() {
        base.PreparePlayback();

        if (playbackOriginalFoodItems == null) {
            playbackOriginalFoodItems = new List<FoodItemPlace>();
            foreach (FoodItem fi in GetComponentsInChildren<FoodItem>(true)) {
                var place = new FoodItemPlace();
                place.item = fi;
                place.parent = fi.transform.parent;
                place.localPosition = fi.transform.localPosition;
                place.localScale = fi.transform.localScale;
                place.active = fi.gameObject.activeSelf;
                playbackOriginalFoodItems.Add(place);
            }
        }
        else {
            foreach (var place in playbackOriginalFoodItems) {
                if (!place.item) continue;
                place.item.transform.SetParent(place.parent);
                place.item.transform.localPosition = place.localPosition;
                place.item.transform.localScale = place.localScale;
                place.item.gameObject.SetActive(place.active);
            }
        }
    }
}
