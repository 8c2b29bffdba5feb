/*
 * Base for drag-and-drop food games: a provider supplies items one at a time, each spawned at
 * spawnPoint for the player to drop on an STFDropZone. Drops are classed as hit, miss or outside,
 * then logged and animated. Hits and misses lead to the next item, while outside drops send the
 * item back to the spawn point. Subclasses decide matches through IsMatch.
 */
using UnityEngine;
using TMPro;

public class SortTheFood : FoodDragDropGame {
  public GameObject spawnPoint;
  protected int itemCnt;

  protected FoodItemProvider provider;
  protected STFDropZone[] dropZones {get { return GetComponentsInChildren<STFDropZone>(); }}

  override protected void Start() {
    base.Start();
    // During log playback no provider is made and no item is shown here.
    if (LogPlayback.running) return;
    provider = new FoodItemProvider(this);
    ShowNext();
  }

  protected virtual FoodItem ShowNext() {
    if (provider.done) {
      // When the provider is done the game ends with its accuracy and null is returned in place of
      // an item.
      OnDone(provider.accurracy);
      return null;
    }
    FoodItem fi = provider.GetNext();
    AddLogEvent("setCurItem", fi.name);
    OnTaskStart(fi.name);
    Spawn(fi);
    return fi;
  }

  protected virtual void Spawn(FoodItem fi) {
    fi.SetWorldPos(spawnPoint.transform.position);
    fi.SetLocalScale(spawnPoint.transform.localScale);
    fi.EnableDragStart(true);
  }

  public override void OnBeginDrag(FoodItem fi) {
    base.OnBeginDrag(fi);
    OnTaskInteractionStart();
    fi.SetLocalScale(Vector3.one*2);
  }

  [System.Serializable] 
  public class DropEvent : LogEventBase {
    public string foodItem;
    public string dropZone;

    /// <summary>
    /// The event name is the result's enum name, such as Hit or Miss.
    /// </summary>
    public DropEvent(DropResult dr) : base(System.Enum.GetName(typeof(DropResult), dr)) {}
  }

  public override void OnRebuilt() {
    base.OnRebuilt();
    FoodItem[] fis = GetComponentsInChildren<FoodItem>();
    foreach (FoodItem fi in fis) {
      fi.singleInstance = true;
      fi.rectTransform.anchoredPosition = Vector2.zero;
    }
    STFDropZone[] dropZones = GetComponentsInChildren<STFDropZone>();
    foreach (STFDropZone dropZone in dropZones) {
      dropZone.FitColliderToRect();
    }
    // Spawned items take this scale of four, then are set to two while dragged.
    spawnPoint.transform.localScale = Vector3.one*4;
    ArrangeItemsForEditorOverview();
  }

  protected virtual bool IsMatch(FoodItem fi, STFDropZone dropZone) {
    return false;
  }

  protected virtual void OnHitAnimationDone(FoodItem fi) {
    ShowNext();
  }

  protected virtual STFDropZone GetCorrectDropZone(FoodItem fi) {
    foreach (STFDropZone dropZone in dropZones)
      if (IsMatch(fi, dropZone))
        return dropZone;
    return null;
  }

  public virtual void ShowArrow(STFDropZone dropZone) {
    if (dropZone) {
      ArrowTarget target = dropZone.GetComponentInChildren<ArrowTarget>();
      if (target) target.ShowArrow(true);
    }
  }

  override public bool OnItemDropped(Draggable item, DropZone dropZone) {
    STFDropZone stfdropZone = dropZone as STFDropZone;
    FoodItem fi = item as FoodItem;
    DropResult dr = DropResult.Out; 
    if (stfdropZone) {
      bool match = IsMatch(fi, stfdropZone);
      dr = match ? DropResult.Hit : DropResult.Miss;
      OnTaskDone(match, stfdropZone.name);
    }
    DropEvent de = new DropEvent(dr);
    de.foodItem = fi ? fi.name : "";
    de.dropZone = stfdropZone ? stfdropZone.name : "";
    logManager.AddEvent(de);
    if (dr==DropResult.Hit) {
      stfdropZone.DropItem(fi);
      fi.EnableDragStart(false);
      // The next item is shown only once the scale animation finishes.
      FxScaleCycle.Begin(fi.gameObject, 1.5f, () => { 
        OnHitAnimationDone(fi);
      });
      OnHit();
    } else if (dr==DropResult.Miss) {
      OnMiss();
      // Points an arrow at the zone the item belonged in, if there is one.
      ShowArrow(GetCorrectDropZone(fi));
      FxFadeout.Begin(item.gameObject, () => { 
				fi.SetWorldPos(Vector2.one*-500);
        // The provider hears of the miss before the next item is requested.
        provider.OnMiss();
        ShowNext();
      });
    } else {
      FxMoveToTransform.Begin(item.gameObject, spawnPoint.transform, () => {
        Spawn(fi);
      }).scaleAsWell = true;
    }
    // Only a hit reports the drop as accepted.
    return dr==DropResult.Hit;
  }
}
