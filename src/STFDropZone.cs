/*
 * A sorting drop zone that remembers the original colours of its graphics so highlighting can be
 * undone, and sizes its collider to its rect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class STFDropZone : DropZone {
  List<Graphic> graphics;
  List<Color> orgColors;

  void Start() {
    graphics = Utils.GetComponentsIncludingChildren<Graphic>(this);
    orgColors = new List<Color>();
    foreach (Graphic graphic in graphics) {
      orgColors.Add(graphic.color);
    }
  }

  public void FitColliderToRect() {
    RectTransform rt = GetComponent<RectTransform>();
    BoxCollider2D col = GetComponent<BoxCollider2D>();
    col.size = rt.sizeDelta;
    // Offsetting by half the size makes the box span from the pivot to the opposite corner, which
    // matches the rect when its pivot is bottom-left.
    col.offset = rt.sizeDelta/2;
  }
  public void SetText(string text) { GetComponentInChildren<TextMeshProUGUI>().SetText(text); }

  override public void Highlight(bool h) {
    // Relies on the parallel lists filled in Start.
    for (int itr=0; itr<graphics.Count; itr++)
      graphics[itr].color = h ? highLightColor : orgColors[itr];
  }
}
