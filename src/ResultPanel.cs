/*
 * Builds and shows a mini game's result panel. Show instantiates the ResultPanel prefab under the
 * game's transform and fills its content area with whatever the game returns for the result. It
 * then sets the stars and info text and wires the replay and home buttons. Content can be a single
 * Component, a Component array, or any other object whose string form goes into the text field.
 * Hide destroys every ResultPanel in the scene, inactive ones included.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class ResultPanel : MonoBehaviour
{
    void SetContent(object content)
    {
        var container = Utils.GetChildComponentByName<Transform>(this, "ContentContainer", true);
        var text = container.GetComponentInChildren<TextMeshProUGUI>();

        var c = content as Component;
        var cs = content as Component[];
        // The implicit bool check is Unity's null test. A single Component is wrapped in an array
        // so both cases share the reparenting loop below.
        if (c)
        {
            cs = new Component[] { c };
        }

        if (cs != null)
        {
            // The text field is hidden whenever components are shown, so the two kinds of content
            // never appear together.
            text.gameObject.SetActive(false);
            foreach (var co in cs)
            {
                // SetParent keeps the world transform by default, which would change local scale
                // under the new parent. Saving the scale and restoring it keeps the component's
                // authored size.
                var scale = co.transform.localScale;
                co.transform.SetParent(container);
                co.transform.localScale = scale;
            }
        }
        else
        {
            text.text = content.ToString();
        }

        // Asks Update to mark the layout for rebuild on the next 30 frames, so content moved in
        // above gets laid out even if it settles over several frames.
        layoutItr = 30;
    }

    public static void Hide()
    {
        var rps = FindObjectsOfType<ResultPanel>(true);
        foreach (var rp in rps)
        {
            Destroy(rp.gameObject);
        }
    }

    void InitButton(string name, UnityAction action)
    {
        var btn = Utils.GetChildComponentByName<Button>(this, name);
        btn.onClick.AddListener(action);
        var img = btn.GetComponent<Image>();
        // Looks for Graphics/Interface/ResultPanel/<graphicAlternative>/<button name> in
        // Resources. If nothing loads, the button keeps its current sprite.
        img.sprite = Utils.TryLoadSprite(string.Concat(Paths.graphicsInterface, "ResultPanel/", GameControl.instance.graphicAlternative.ToString(), "/", name), img.sprite);
    }

    public static ResultPanel Show(MiniGame miniGame, MiniGame.Result result)
    {
        Debug.Log("Show" + miniGame);
        var resultPanelRoot = (GameObject)Instantiate(Resources.Load(Paths.prefabs + "ResultPanel"));
        resultPanelRoot.transform.SetParent(miniGame.transform);
        // Resetting local scale and position and zeroing sizeDelta makes the panel's rect match
        // exactly the area its anchors define inside the mini game.
        resultPanelRoot.transform.localScale = Vector3.one;
        resultPanelRoot.transform.localPosition = Vector2.zero;
        resultPanelRoot.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        var resultPanel = resultPanelRoot.GetComponent<ResultPanel>();

        resultPanel.SetContent(miniGame.GetResultPanelContent(result));

        // The inactive display is included in the search. A negative star count leaves its sprite
        // as it was.
        resultPanel.GetComponentInChildren<ResultStarsDisplay>(true).SetStarCnt(result.starCnt);

        var infoText = Utils.GetChildComponentByName<TextMeshProUGUI>(resultPanel, "InfoText", true);
        infoText.SetText(result.infoText);
        infoText.autoSizeTextContainer = true;

        resultPanel.InitButton("ButtonReplay", () => miniGame.Restart());
        resultPanel.InitButton("ButtonHome", () => { GameControl.GoHome(); });

        // Stores the layout groups that are enabled at show time in toggledLayouts.
        var layouts = resultPanel.GetComponentsInChildren<LayoutGroup>();
        foreach (var layout in layouts)
        {
            if (layout.enabled)
            {
                resultPanel.toggledLayouts.Add(layout);
            }
        }

        return resultPanel;
    }

    int layoutItr;
    List<LayoutGroup> toggledLayouts = new List<LayoutGroup>();

    void Update()
    {
        // This is a post-decrement. Starting from 30, a rebuild is marked on 30 frames. After that
        // the counter drops below zero and keeps falling, and no further rebuilds are marked.
        if (layoutItr-- > 0)
        {
            LayoutRebuilder.MarkLayoutForRebuild(transform.GetChild(0).GetComponent<RectTransform>());
        }
    }
}
