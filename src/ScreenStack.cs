/*
 * Keeps open screens as children of one object, the last child being the visible top. Push hides
 * the old top, and Escape closes the top unless a modal panel takes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenStack : MonoBehaviour {
  public static ScreenStack instance { get {
    // Searched on every access; nothing is cached.
    return FindObjectOfType<ScreenStack>();
  }}

  private static int count { get { return instance.transform.childCount; }}

  static public ScreenBase top { get {
    return count<=0 ? null : instance.transform.GetChild(count-1).GetComponent<ScreenBase>();
  }}

  static public void Push(ScreenBase screen) {
    if (top) top.gameObject.SetActive(false);
    screen.transform.SetParent(instance.transform, true);
    screen.transform.localScale = Vector3.one;
    screen.gameObject.SetActive(true);
  }

  static public void Pop() {
    // The bottom screen is never popped.
    if (count<2) return;
		top.transform.SetParent(null);
    top.gameObject.SetActive(true);
  }

  static public void Clear() {
    while(count>1) top.Close();
  }

  private void Update() {
    if (Input.GetKeyDown(KeyCode.Escape) && !ModalFullScreenPanel.CloseCurrent())
      top.Close();
  }
}
