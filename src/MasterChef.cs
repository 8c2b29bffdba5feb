/*
 * Runs a meal-planning drag-and-drop game: food is served on a shelf, the player selects one plate
 * at a time and drags food onto it, and each plate is judged as one meal while all plates together
 * are judged as a day. SetCurPlate drives selection, OnItemDropped keeps or fades out each dropped
 * item and refreshes results, and OnBtnDone turns all verdicts into one score. Selections and food
 * moves are logged by name, and HandlePlaybackEvent replays them by finding objects with those
 * names.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MasterChef: FoodDragDropGame {

    public Button btnDone;
    public MCPlate[] plates { get {return mealsContainer.GetComponentsInChildren<MCPlate>(); }}
    public Transform mealsContainer;
    public MCPlate curPlate;
    public TextMeshProUGUI infoCur;
    public TextMeshProUGUI infoTotal;
    public Transform totalContainer;

    private MCShelf shelf { get { return GetComponentInChildren<MCShelf>(); }}
    /// <summary>
    /// The only groups this game accepts food from, and the four groups that MCResultItem gives a
    /// verdict.
    /// </summary>
    public static readonly List<FoodGroup> foodGroups = new List<FoodGroup> {
        FoodGroup.VitaminsFibres,
        FoodGroup.Carbs,
        FoodGroup.Protein,
        FoodGroup.LowNutritionFoods
    };


    protected override void Start() {
        base.Start();

        Utils.SetButtonClickAction(btnDone, OnBtnDone);

        foreach (MCPlate plate in plates) {
            plate.resultText.Hide();
        }


        // Selecting the first plate also sets every plate's scale target and hides the other
        // plates' results.
        SetCurPlate(plates[0]);
        btnDone.interactable = false;

        infoCur.gameObject.SetActive(TestManager.masterChefCheatTables);
        infoTotal.gameObject.SetActive(TestManager.masterChefCheatTables);

    }

    private void populateShelf() {
        // Returns any items still on the shelf to the food container with reset position and
        // scale, then moves each item the provider yields onto the shelf until it returns null.
        foreach (FoodItem fi in shelf.GetComponentsInChildren<FoodItem>()) {
            fi.SetParent(foodItemContainer.transform);
            fi.SetLocalPosition(Vector3.zero);
            fi.SetLocalScale(Vector3.one);
        }


        var fp = new FoodItemProvider(this);

        for (var fi = fp.GetNext (); fi != null; fi = fp.GetNext ()) {
            fi.SetParent(shelf.transform);
        }
        shelf.ArrangeItems(true);
    }

    private void OnBtnDone() {
        var totalSet = GetResultSet(mealsContainer);
        var setList = new List<MCResultSet>();
        setList.Add(totalSet);
        foreach (MCPlate plate in plates) {
            var set = GetResultSet(plate);
            setList.Add(set);
        }
        // Each set yields exactly four verdicts, one per group in foodGroups, so with five plates
        // there are 24; if 18 are Ok, the score passed to OnDone is 0.75.
        int nOk = 0, nVerd = 0;
        foreach (var set in setList) {
            foreach (var resItem in set.resultItems) {
                if (resItem.hasVerdict) {
                    nVerd ++;
                    if (resItem.verdictOk) {
                        nOk ++;
                    }
                }
            }
            
        }
        btnDone.gameObject.SetActive(false);
        OnDone(((float)nOk)/nVerd);
    }

    public override void Close() {
        // Logs the day total and each plate's verdicts and food names as JSON before the base
        // class closes the game.
        LoggableComposition lc = new LoggableComposition(GetResultSet(mealsContainer));
        foreach (MCPlate plate in plates) {
            lc.AddPlate(plate, GetResultSet(plate));
        }

        AddLogEvent("composition", JsonUtility.ToJson(lc));
        
        base.Close();
    }

    /// <summary>
    /// Works on clones so the live plates keep their scale, selection and captions; the day total
    /// is read from mealsContainer, which holds the same foods, so it is judged per-day.
    /// </summary>
    public override object GetResultPanelContent(MiniGame.Result result) {
        var totalCopyTm = Instantiate (mealsContainer.gameObject).GetComponent<Transform>();
        var resultCopyTm = Instantiate (totalContainer.gameObject).GetComponent<Transform>();

        totalCopyTm.SetParent(mealsContainer.parent);
        resultCopyTm.SetParent(mealsContainer.parent);

        resultCopyTm.GetComponentInChildren<MCResultText>().Show(GetResultSet(mealsContainer), MCResultText.ValueFmt.Percent, true);

        // Each cloned plate shows its result at full size; SetSelected(false) disables its food
        // items, and disabling the plate stops Update from easing its scale back.
        foreach (MCPlate plate in totalCopyTm.GetComponentsInChildren<MCPlate>()) {
            var set = GetResultSet(plate);
            plate.SetSelected(false);
            plate.resultText.Show(set, MCResultText.ValueFmt.Percent, true);
            plate.caption.gameObject.SetActive(false);
            plate.resultText.GetChildComponentByName<Image>("BorderPanel").gameObject.SetActive(false);
            plate.targetScale = 1;
            plate.SetTargetScaleNow();
            plate.caption.enabled = true;
            plate.enabled = false;
        }

        totalCopyTm.localScale = Vector2.one * 0.65f;

        return new Component[] {totalCopyTm, resultCopyTm};
    }

    /// <summary>
    /// With animate false, each plate snaps to its new scale at once, as playback uses.
    /// </summary>
    public void SetCurPlate(MCPlate plate, bool animate = true) {
        foreach (MCPlate p in plates) {
            p.SetSelected(p == plate);
            if (!animate) p.SetTargetScaleNow();
        }

        // The plate name logged here is what HandlePlaybackEvent looks up again; a null plate logs
        // an empty string.
        AddLogEvent("setCurPlate", plate? plate.name : "");
        curPlate = plate;
        UpdateInfo();
    }

    /// <summary>
    /// Disabling and re-enabling the layout group makes it lay the plates out again after their
    /// scales change.
    /// </summary>
    public void UpdateLayout() {
        var hlg = mealsContainer.GetComponent<HorizontalLayoutGroup>();
        hlg.enabled = false;
        hlg.enabled = true;
    }


    public override bool HandlesFoodItemData(FoodItemData fid) {
        return base.HandlesFoodItemData(fid) && foodGroups.Contains(fid.foodGroup);
    }

    public override void OnRebuilt() {
        base.OnRebuilt();
        foreach (FoodItem fi in foodItemContainer.GetComponentsInChildren<FoodItem>()) {
            fi.singleInstance = false;
        }

        // Expects at least five plates and names them Plate1 to Plate5. It gives the first full
        // scale and the rest 0.25, sets captions from the language table and removes any food left
        // on them.
        for (int i = 0; i < 5; i++) {
            plates[i].name = "Plate"+(i+1);
            plates[i].transform.localScale = Vector3.one * (i == 0 ? 1 : 0.25f);
            plates[i].GetChildComponentByName<TextMeshProUGUI>("Caption", false).text = GameControl.language.masterChefPlateCaptions[i];
            foreach (FoodItem fi in plates[i].GetComponentsInChildren<FoodItem>()) {
                DestroyImmediate(fi.gameObject);
            }
        }
        

        Utils.RemoveAllChildren(shelf);
    
        ArrangeItemsForEditorOverview();
        InitComponents();
    }

    public override void InitComponents() {
        // Fills the shelf first, then finds the containers and the button by child name, and
        // selects the first plate with every scale snapped to its target.
        populateShelf();

        mealsContainer = transform.Find("MealsContainer");
        totalContainer = this.GetChildComponentByName<Transform>("TotalContainer");
        totalContainer.GetChildComponentByName<TextMeshProUGUI>("Caption", false).text = GameControl.language.masterChefAllMealsOfDay;

        btnDone = this.GetChildComponentByName<Button>("ButtonDone");


        SetCurPlate(GetComponentInChildren<MCPlate>());

        foreach (MCPlate p in plates) {
            p.SetTargetScaleNow();
        }

        UpdateLayout();

    }

    public override bool OnItemDropped(Draggable item, DropZone dropZone) {
        Debug.Log("DROP:"+item+"->"+dropZone);

        // Only the current plate accepts food; a drop anywhere else fades the item out and
        // destroys it.
        if (dropZone == curPlate) {
            dropZone.DropItem(item);
            item.EnableDragStart(true);
        } else {
            item.transform.SetParent(transform); // Tillfälligt hack så att fadeout inte påverkas av parent
            FxFadeout.Begin(item.gameObject, delegate {
                // Detaching before Destroy takes the item out of the hierarchy at once, so the
                // refresh below no longer counts it even though destruction waits for the end of
                // the frame.
                item.transform.SetParent(null);
                Destroy(item.gameObject);
                curPlate.RefreshResultText();
                UpdateInfo();
            });
        }
        
        curPlate.RefreshResultText();
        UpdateInfo();

        bool allPlatesFilled = true;
        foreach (MCPlate p in plates) {
            // A missing Unity object converts to false, so this stays true only if every plate
            // holds at least one FoodItem.
            allPlatesFilled &= p.GetComponentInChildren<FoodItem>();
        }
        btnDone.interactable = TestManager.shortGames || allPlatesFilled;

        // True only when the item stayed on the current plate.
        return dropZone == curPlate;
    }

    /// <summary>
    /// Builds the cheat-table text with one line per food group, such as "Carbs: 2(40%) Ok"; an
    /// unassigned target is skipped.
    /// </summary>
    private void UpdateInfo(MCResultSet set, String caption, TextMeshProUGUI tgt) {
        if (!tgt) return;
        var text = caption;
        foreach (MCResultItem ri in set.resultItems) {
            text += "\n" + ri.GetFoodGroup() + ": " + ri.cnt + "(" + ri.percent + "%) ";
            if (ri.hasVerdict) {
                text += ri.GetVerdict();
            }
        }
        tgt.text = text;
    }

    private MCResultSet GetResultSet(Component container) {
        // Only the whole meals container is judged with per-day limits; a plate gets per-meal
        // limits.
        return new MCResultSet(container.GetComponentsInChildren<FoodItem>(), container == mealsContainer);
    }

    private void UpdateInfo() {
        UpdateInfo(GetResultSet(mealsContainer), "ALL MEALS", infoTotal);
        if (curPlate) UpdateInfo(GetResultSet(curPlate), "CURRENT MEAL", infoCur);
    }

    public override FoodItem GetFoodItem(string name) {
        return this.GetChildComponentByName<FoodItem>(name, false);
    }

    bool firstUpdate = true;

    protected override void Update() {
        base.Update();

        // The shelf is filled once on the first frame, except during log playback, where logged
        // events move the items instead.
        if (firstUpdate) {
            firstUpdate = false;
            if (!LogPlayback.running) populateShelf();
        }
    }

    public override bool HandlePlaybackEvent(LogEventBase logEvent) {
        UpdateLayout();

        if (logEvent is LogEvent) {
            LogEvent le = (LogEvent) logEvent;
            if (le.eventName == "setCurPlate") {
                SetCurPlate(this.GetChildComponentByName<MCPlate>(le.data, false), false);
                return true;
            }
        } else if (logEvent is Draggable.LogEvent) {
            var ev = (Draggable.LogEvent) logEvent;
            var fi = GetFoodItem(ev.src);
            if (fi) {
                // A parent change is replayed by finding the new parent by name, and other item
                // events go to the item itself; an item that cannot be found falls through to the
                // base handler.
                if (ev.eventName == Draggable.LogEvent.evtSetParent) {
                    Transform newParent = this.GetChildComponentByName<Transform>(ev.data, false);
                    if (newParent) {
                        fi.transform.SetParent(newParent);
                    } else {
                        Debug.Log("noparent:" + ev);
                    }
                } else {
                    return fi.HandlePlaybackEvent(ev);
                }
                return true;
            }
            Debug.LogError("Hittar inte FoodItem för " + JsonUtility.ToJson(ev));
        }
        return base.HandlePlaybackEvent(logEvent);
    }

    // För att inte den interna extrahering av orginal-positionen som första PlaybackEvent påverkas:
    // Skicka tillbaka alla till foodItemContaier såna dom var innan och centera, så att alla info blir tillgänglig.
    public override void PreparePlayback() {
        if (playbackOriginalFoodItems == null) {
            foreach (FoodItem fi in GetComponentsInChildren<FoodItem>()) {
                fi.transform.SetParent(foodItemContainer.transform);
            }
        }
        
        base.PreparePlayback();
        // After the base preparation, every food item goes back to the food container with a reset
        // transform and the first plate is selected, so playback starts from the opening layout.
        foreach (FoodItem fi in GetComponentsInChildren<FoodItem>()) {
            fi.transform.SetParent(foodItemContainer.transform);
            fi.transform.ResetTransform();
        }
        
        SetCurPlate(plates[0]);
        
    }

    [Serializable]
    public class LoggableComposition {
        public MCResultSet totalResult;

        [Serializable]
        public class Plate {
            public string name;
            public MCResultSet result;
            public void Add(string content) {
                contents.Add(content);
            }
            public List<string> contents = new List<string>();
        }

        public List<Plate> plates = new List<Plate>();

        public LoggableComposition(MCResultSet result) {
            result.AssignLoggableVars();
            this.totalResult = result;
        }

        public void AddPlate(MCPlate plate, MCResultSet result) {
            Plate p = new Plate();
            p.name = plate.name;
            result.AssignLoggableVars();
            p.result = result;
            // Records the name of each food item on the plate.
            foreach (FoodItem fi in plate.GetComponentsInChildren<FoodItem>()) {
                p.Add(fi.name);
            }
            plates.Add(p);
        }
    }

}
