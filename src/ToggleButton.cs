/*
 * A Button whose on/off state is simply which of two sprites its Image shows. Any sprite other
 * than spriteTrue reads as false.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : Button
{
    public Image img { get { return GetComponent<Image>(); } }
    public bool state { get { return img.sprite == spriteTrue; } }
    public Sprite spriteTrue, spriteFalse;

    public void SetState(bool state)
    {
        img.sprite = state ? spriteTrue : spriteFalse;
    }

    public void Toggle()
    {
        SetState(!state);
    }
}
