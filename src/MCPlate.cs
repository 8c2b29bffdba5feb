/*
 * A plate that the player fills with dragged food. While selected it shows at full size, and
 * otherwise it shrinks to a quarter, with its scale eased toward that target every frame. The
 * parent MasterChef chooses the selected plate through SetSelected. The plate calls back to
 * MasterChef on click and after every scale change, so the horizontal layout is recomputed. Drops
 * pass through the DropZone base, and only the selected plate reacts to hover.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#pragma warning disable 649
public class MCPlate: DropZone, IPointerClickHandler {
    public bool selected;
    public float targetScale = 1;

    public TextMeshProUGUI caption { get { return GetComponentInChildren<TextMeshProUGUI>(true); }}

    public MCResultText resultText { get { return GetComponentInChildren<MCResultText>(true); }}

    private MasterChef _mc;
    /// <summary>
    /// Caches the parent lookup, and Unity's null test also finds it again if the cached object was
    /// destroyed.
    /// </summary>
    private MasterChef mc { get { return _mc = _mc? _mc : GetComponentInParent<MasterChef>(); }}

    private void Start() {
        highLightColor = new Color32(240, 240, 240, 255);
    }

    public void OnPointerClick(PointerEventData eventData) {
        mc.SetCurPlate(this);
    }

    FoodItem[] foodItems { get { return GetComponentsInChildren<FoodItem>(true); }}
    public void SetSelected(bool selected) {
        foreach (FoodItem fi in foodItems) fi.enabled = selected; 
        targetScale = selected? 1 : 0.25f;
        this.selected = selected;
        caption.enabled = selected;
        if (selected) {
            RefreshResultText();
        } else {
            resultText.Hide();
        }
        Highlight(false);
    }

    public void RefreshResultText() {
        var resultSet = new MCResultSet(foodItems, false); 
        resultText.Show(resultSet, MCResultText.ValueFmt.Percent, false);
    }

    public override void Highlight(bool h) {
        GetComponentInChildren<Image>().color = h? highLightColor : Color.white;
    }

    /// <summary>
    /// Unselected plates ignore hover, so only the current plate highlights as a drop target.
    /// </summary>
    public override void OnEnter(Draggable item) {
        if (selected) {
            base.OnEnter(item);
        }
    }

    public override void OnExit(Draggable item) {
        if (selected) {
            base.OnExit(item);
        }
    }

    public void SetTargetScaleNow() {
        transform.localScale = Vector3.one * targetScale;
        mc.UpdateLayout();
    }

    private void UpdateScale() {
        var currentScale = transform.localScale.x;
        if (currentScale == targetScale) return;

        // Moves three scale units per second and clamps at the target, so the equality check above
        // ends the animation; at 60 fps a plate grows from 0.25 to 1 in 15 frames.
        float step = Time.deltaTime * 3; 

        if (currentScale < targetScale) {
            currentScale = Mathf.Min(currentScale + step, targetScale);
        } else {
            currentScale = Mathf.Max(currentScale - step, targetScale);
        }
        transform.localScale = Vector3.one * currentScale; 
        mc.UpdateLayout();
    }

    public override void DropItem(Draggable item) {
        base.DropItem(item);
        var fi = item as FoodItem;
        item.SetParent (transform);
        // Items flagged scaleDown get 140 instead of 200.
        item.SetSizeDelta (Vector2.one * 200 * (fi.data.scaleDown ? .7f : 1));
    }

    private void Update() {
        UpdateScale();    
    }

}
