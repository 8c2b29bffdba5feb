/*
 * Runs a slider quiz in which the player estimates what share of a food's weight a nutrient makes
 * up. Each new item resets the slider and fill to zero and takes its correct answer from
 * GetNutritionValue, which subclasses supply. Moving the slider raises two filler images inside
 * the food's mask overlay and shows a percentage, and EvaluateAnswer compares the slider with the
 * stored answer. Playback events reapply the chosen item and the submitted slider value.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;


public class ContentFractionGame : FoodSliderGame
{
    //===============================================================================    
    public List<int> fillablePixelIndices;
    public List<byte> fillablePixelAlphas;
    public RawImage[] fillers;
    public float fillerMinY;
    public float fillerMaxY;

    public Transform foodDisplay;
    public Image overlay;
    public TextMeshProUGUI textPercent;

    protected override float arrowInset { get { return 8f; } }

    //===============================================================================    
    //===============================================================================    
    protected override void Start()
    {
        base.Start();
        textPercent.gameObject.SetActive(false);
    }

    protected override Transform GetDisplayTransform()
    {
        return foodDisplay;
    }

    protected override void SetCurItem(FoodItem fi)
    {
        base.SetCurItem(fi);
        textPercent.gameObject.SetActive(false);
        // Moves the item to the front of its sibling list, so Unity UI draws it beneath the later
        // siblings.
        curFoodItem.transform.SetAsFirstSibling();

        overlay.sprite = curFoodItem.spriteInfo.maskSprite;
        curFoodItem.EnableDragStart(false);
        correctAnswer = GetNutritionValue(curFoodItem).fractionOfWeight;
        slider.Restore(0);
        SetAmount(0);
    }

    public override void Rebuild()
    {
        base.Rebuild();

        if (curFoodItem)
            DestroyImmediate(curFoodItem.gameObject);

        SetCurItem(foodItemContainer.GetComponentInChildren<FoodItem>());
        textPercent.gameObject.SetActive(true);


        ArrangeItemsForEditorOverview();
    }

    public override void InitComponents()
    {
        base.InitComponents();

        slider.InitComponents(this, 0, 0, 1f);

        //-----------------
        overlay = Utils.GetChildComponentByName<Image>(foodDisplay, "Overlay", false);
        fillers = overlay.GetComponentsInChildren<RawImage>();

        fillerMinY = -100;
        fillerMaxY = 0;

        textPercent = Utils.GetChildComponentByName<TextMeshProUGUI>(this, "TextPercent", false);

    }  

    /// <summary>
    /// Returns null here, but SetCurItem reads fractionOfWeight from the result, so any subclass
    /// used as a game must return a value.
    /// </summary>
    protected virtual NutritionValue GetNutritionValue(FoodItem fi) { return null; }

    private void SetFillAmount(RawImage filler, float amount)
    {
        Vector3 pos = filler.transform.localPosition;

        // The clamped amount times 100 indexes the sprite's lookup, so the lookup needs at least
        // 101 entries; e.g. amount 0.5 reads entry 50, and a lookup value of 0.3 puts the filler
        // at -100 + 100 * 0.3 = -70.
        pos.y = fillerMinY + ((fillerMaxY - fillerMinY) * curFoodItem.spriteInfo.verticalFillPercentageLookup[(int)Mathf.Clamp(amount * 100, 0f, 100f)]);
        filler.transform.localPosition = pos;
    }

    public void SetAmount(float amount)
    {
        // The first filler covers the lower half of the slider and the second the upper half: at
        // 0.3 they get 0.6 and -0.4 (clamped to empty), and at 0.75 they get 1.5 (clamped to full)
        // and 0.5.
        SetFillAmount(fillers[0], amount * 2);
        SetFillAmount(fillers[1], (amount * 2) - 1f);

        // Truncates, so 0.999 shows 99%.
        int intAmount = (int)(amount * 100);
        textPercent.text = intAmount.ToString() + "%";
        textPercent.gameObject.SetActive(true);
    }

    public override void OnSliderChange()
    {
        SetAmount(slider.value);
    }

    protected override bool EvaluateAnswer()
    {
        // Near zero the plain margin is replaced: with a correct answer of 0.04 only sliders below
        // 0.1 pass, so 0.12 fails although its difference is 0.08; otherwise a correct answer of
        // 0.4 accepts 0.35 but not 0.55.
        float diff = Mathf.Abs(slider.value - correctAnswer);

        // Extreme values at the very start/end should accept a greater marginal.

        if (correctAnswer < 0.05)
            return slider.value < 0.1;

        if (slider.value < 0.05)
            return correctAnswer < 0.1;

        return diff < 0.1f;
    }


    public override bool HandlePlaybackEvent(LogEventBase logEvent)
    {
        if (logEvent is ScreenBase.LogEvent evt)
        {
            if (evt.eventName == "setCurItem")
            {
                FoodItem fi = GetFoodItem(evt.data);
                if (fi)
                {
                    SetCurItem(fi);
                    Heart.SetState(Heart.State.Neutral);
                    SpeechBubble.SetText(null);
                }
                // Reports the event as handled even when no matching item is found.
                return true;
            }
        }


        {
            AnswerEvent answerEvt = logEvent as AnswerEvent;

            if (answerEvt != null)
            {
                slider.value = answerEvt.submittedAnswer;
                return true;
            }
        }


        return base.HandlePlaybackEvent(logEvent);
    }

}
