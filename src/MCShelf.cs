using UnityEngine;

/// <summary>
/// The shelf of foods in MasterChef.
/// </summary>
public class MCShelf : MonoBehaviour {
    public int columns = 6;
    public float cellSize = 150;

    /// <summary>
    /// Lays the foods out in rows from the top left; animated moves glide into place.
    /// </summary>
    public void ArrangeItems(bool animate) {
        FoodItem[] fis = GetComponentsInChildren<FoodItem>(true);
        for (int i = 0; i < fis.Length; i++) {
            Vector2 pos = new Vector2((i % columns) * cellSize, -(i / columns) * cellSize);
            if (animate) {
                FxMoveToPos.Begin(fis[i].gameObject, pos, true, null);
            }
            else {
                fis[i].transform.localPosition = pos;
            }
        }
    }
}
