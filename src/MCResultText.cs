using TMPro;
using UnityEngine;

/// <summary>
/// Lists the food groups of a plate or a day that are judged, with their values and verdicts.
/// </summary>
public class MCResultText : MonoBehaviour {
    public enum ValueFmt { Percent }

    TextMeshProUGUI text => GetComponentInChildren<TextMeshProUGUI>(true);

    public void Show(MCResultSet set, ValueFmt fmt, bool showVerdicts) {
        string txt = "";
        foreach (MCResultItem ri in set.resultItems) {
            if (!ri.hasVerdict) continue;

            txt += ri.prettyParamName + ": " + ri.percent + "%";
            if (showVerdicts) {
                string color = ri.verdictOk ? Colors.greenTextHtml : Colors.redTextHtml;
                txt += " <color=" + color + ">" + ri.prettyVerdict + "</color>";
            }
            txt += "\n";
        }
        text.text = txt;
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
