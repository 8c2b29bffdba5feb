/*
 * A table-of-contents entry holding chapter text, related mini-game name and its dot image;
 * InitComponents must run before dot is used.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class JournalItem : MonoBehaviour {
    public string textStr;
    public string relatedMiniGameTypeName;
    public Image dot;

    public TextMeshProUGUI caption => GetComponentInChildren<TextMeshProUGUI>();

    public void InitComponents() {
        dot = Utils.GetChildComponentByName<Image>(this, "Dot");
    }
}
