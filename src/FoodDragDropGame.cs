using UnityEngine;

public class FoodDragDropGame : FoodGame {
    /// <summary>
    /// The item is moved to the game's own transform so it is drawn on top while dragged.
    /// </summary>
    public virtual void OnBeginDrag(FoodItem fi) {
        BeginIfNotPlaying();
        SpeechBubble.Hide();
        Arrow.Hide();
        Heart.SetNeutral();
        fi.SetParent(transform);
    }
}
