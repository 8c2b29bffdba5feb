/*
 * Highlights itself while a dragged item's trigger collider overlaps it and records itself as that
 * item's dropZone, logging each entry, exit and drop on the item.
 */
using UnityEngine;
using UnityEngine.UI;


public class DropZone : MonoBehaviour
{
    public Color highLightColor = Color.gray;

    //-----------------
    public virtual Image highlightTarget { get { return GetComponent<Image>(); } }

    public virtual void Highlight(bool h)
    {
        // Uses white as the unhighlighted color, so any earlier tint of the target Image is
        // replaced.
        highlightTarget.color = h ? highLightColor : Color.white;
    }


    //-----------------
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Draggable item = collision.GetComponent<Draggable>();
        if (item)
            OnEnter(item);
    }

    //-----------------
    private void OnTriggerExit2D(Collider2D collision)
    {
        Draggable item = collision.GetComponent<Draggable>();
        if (item)
            OnExit(item);
    }

    //-----------------
    public virtual void OnEnter(Draggable item)
    {
        item.AddLogEvent(Draggable.LogEvent.evtDropZoneEnter, name);

        item.dropZone = this;
        AudioControl.PlayTick();
        Highlight(true);
    }

    //-----------------
    public virtual void OnExit(Draggable item)
    {
        item.AddLogEvent(Draggable.LogEvent.evtDropZoneExit, name);

        // Clears the item's zone on any exit, even if the item has since entered a different zone.
        item.dropZone = null;
        Highlight(false);
    }

    //-----------------
    public virtual void DropItem(Draggable item)
    {
        item.AddLogEvent(Draggable.LogEvent.evtDropZoneDrop, name);
        item.dropZone = this;
        Highlight(false);
    }

}
