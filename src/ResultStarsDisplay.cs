/*
 * Sets this object's Image to the star sprite for the given count. Negative counts leave the
 * sprite unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultStarsDisplay : MonoBehaviour
{
    public void SetStarCnt(int cnt)
    {
        if (cnt >= 0)
        {
            GetComponent<Image>().sprite = Utils.GetStarSprite(cnt, GameControl.instance.graphicAlternative);
        }
    }
}
