/*
 * Journal screen with a table of contents holding an intro chapter and one chapter per mini-game
 * except NameTheFood. Choosing a chapter shows its text in a scroll view, marks its dot active and
 * counts the exposure. Rebuild clones the chapter items from a template child in the editor, and
 * Start wires the buttons and opens the chapter of the mini-game just before the journal among its
 * siblings. Update toggles the scroll buttons and fades and logs scroll changes, and
 * HandlePlaybackEvent replays those logged events during log playback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class Journal : ScreenBase {
    TextMeshProUGUI text;
    ScrollRect scroll;
    Button btnUp, btnDn;
    /// <summary>
    /// Found by child name on every access.
    /// </summary>
    Transform toc => transform.Find("TableOfContents");
    Transform fadeTop, fadeBottom;
    public float buttonScrollForce = 1;

    public AudioClip sfxClose, sfxOpen, sfxSelectChapter;

    public Image imgChapterActive, imgChapterInactive;

    /// <summary>
    /// Searches children again on every access and includes inactive items.
    /// </summary>
    public JournalItem[] items => GetComponentsInChildren<JournalItem>(true);

    public override ScreenStats screenStats => JournalStats.instance;

    void AddItem(Type screenType, JournalItem template) {
        // The template is cloned and filled with the texts for the screen type; the journal's own
        // chapter gets a null related game so it is not counted for exposure.
        var item = Instantiate(template.gameObject).GetComponent<JournalItem>();
        var screenTexts = GameControl.language.GetScreenTexts(screenType);

        item.InitComponents();

        item.dot.sprite = imgChapterInactive.sprite;
        item.caption.text = screenTexts.journalChapterName;
        item.textStr = screenTexts.journalChapterText;
        item.relatedMiniGameTypeName = screenType == typeof(Journal) ? null : screenType.Name;
        item.name = item.caption.text;
        item.transform.SetParent(toc);
    }

    public override void SetGraphicAlternative(GraphicAlternative alt) {
        base.SetGraphicAlternative(alt);
        
        foreach (var item in items) {
            item.dot.sprite = imgChapterInactive.sprite;
        }
    }

    public override void Rebuild() {
        base.Rebuild();
        
        // Måste skriva på curJournalItem ori som template pga: Destroy in edit mode is not allowed
        JournalItem template = toc.GetChild(0).GetComponent<JournalItem>();
        template.transform.SetParent(transform);

        Utils.RemoveAllChildren(toc);

        // The journal's own chapter comes first, then the games in GameControl order.
        AddItem(typeof(Journal), template);

        foreach (var miniGameType in GameControl.orderedMiniGameTypes) {
            if (miniGameType != typeof(NameTheFood))
                AddItem(miniGameType, template);
        }

        DestroyImmediate(template.gameObject);

        Utils.GetChildComponentByName<TextMeshProUGUI>(this, "HeaderCaption").text = GameControl.language.GetScreenTexts(GetType()).prettyName;
    }

    float prevLoggedScrollPos = -1;

    void SetItem(JournalItem item) {
        // An open chapter task is finished first, so each chapter viewed is logged as its own
        // task.
        if (curTask != null) {
            OnTaskDone(true);
        }

        OnTaskStart(item.name);
        AddLogEvent("setItem", item.name);
        
        scroll.velocity = Vector2.zero;
        // Normalized y of 1 is the top of the scroll area.
        scroll.normalizedPosition = Vector2.up;
        // Both buttons are hidden until Update recomputes them for the new text.
        btnUp.gameObject.SetActive(false);
        btnDn.gameObject.SetActive(false);
        text.text = item.textStr;
        AudioControl.PlaySfx(sfxSelectChapter);

        foreach (var child in items) {
            child.dot.sprite = child == item ? imgChapterActive.sprite : imgChapterInactive.sprite;
        }

        JournalStats.IncreaseChapterExposeCnt(item);
    }

    protected override void Start() {
        base.Start();

        text = Utils.GetChildComponentByName<TextMeshProUGUI>(this, "Text");
        scroll = GetComponentInChildren<ScrollRect>(true);
        fadeTop = Utils.GetChildComponentByName<Transform>(this, "FadeTop");
        fadeBottom = Utils.GetChildComponentByName<Transform>(this, "FadeBottom");
        btnUp = Utils.GetChildComponentByName<Button>(this, "ButtonUp");
        btnDn = Utils.GetChildComponentByName<Button>(this, "ButtonDown");

        foreach (var item in items) {
            Utils.SetButtonClickAction(item.GetComponent<Button>(), () => {
                SpeechBubble.Hide();
                SetItem(item);
            });
        }

        // Replaces any value set in the inspector.
        buttonScrollForce = 500;

        Utils.SetButtonClickAction(btnUp, () => {
            // The up and down buttons push the scroll view with the same speed in opposite
            // vertical directions.
            scroll.velocity = new Vector2(0, -buttonScrollForce);
        });

        Utils.SetButtonClickAction(btnDn, () => {
            scroll.velocity = new Vector2(0, buttonScrollForce);
        });

        // The first chapter is the default; if the sibling before the journal holds a MiniGame,
        // that game's chapter is chosen. When the journal is the first sibling or the sibling has
        // no MiniGame, an exception is logged and the default stays.
        JournalItem first = GetComponentInChildren<JournalItem>();
        try {
            var prev = transform.parent.GetChild(transform.GetSiblingIndex() - 1).GetComponent<MiniGame>();

            foreach (var item in items) {
                if (item.relatedMiniGameTypeName == prev.GetType().Name) {
                    first = item;
                }
            }
        }
        catch (Exception e) {
            Debug.LogError(e);
        }

        SetItem(first);

        AudioControl.PlaySfx(sfxOpen);
        TopCanvas.ShowJournalCloseButton(true);
    }

    void SetActive(Component comp, bool active) {
        // Only real changes are logged, together with the scroll position, so playback can restore
        // both.
        if (comp.gameObject.activeSelf != active) {
            AddLogEvent(active ? "setCompActive" : "setCompInactive", comp.name);
            AddLogEvent("scroll", scroll.normalizedPosition.y.ToString());
            comp.gameObject.SetActive(active);
        }
    }

    protected override void Update() {
        base.Update();

        // During playback these objects are switched by replayed events instead.
        if (LogPlayback.running) {
            return;
        }

        // Content shorter than the viewport needs no scrolling, so both buttons and fades are
        // hidden.
        bool vertAllVisible = scroll.content.rect.height < scroll.viewport.rect.height;
        float pos = scroll.normalizedPosition.y;

        // The margins treat a position within 0.001 of an end as that end; the down button shows
        // unless at the bottom (y 0), the up button unless at the top (y 1).
        SetActive(btnDn, !vertAllVisible && pos > 0.001);
        SetActive(btnUp, !vertAllVisible && pos < 0.999);
        // Each fade follows its button.
        SetActive(fadeTop, btnUp.gameObject.activeSelf);
        SetActive(fadeBottom, btnDn.gameObject.activeSelf);

        // test for change in scroll pos to avoid writing many events while user scrolls
        if (prevLoggedScrollPos != pos && Mathf.Abs(prevLoggedScrollPos - pos) > 0.1f) {
            AddLogEvent("scroll", pos.ToString());
            prevLoggedScrollPos = pos;
        }
    }

    public override void Close() {
        // The current chapter's task is ended before the screen closes.
        OnTaskDone(true);
        AudioControl.PlaySfx(sfxClose);
        TopCanvas.ShowJournalCloseButton(false);
        base.Close();
    }

    public override bool HandlePlaybackEvent(LogEventBase logEvent) {
        if (logEvent is LogEvent le) {
            if (le.eventName == "scroll") {
                // If parsing fails, pos is 0, the bottom of the text.
                float.TryParse(le.data, out float pos);
                scroll.normalizedPosition = new Vector2(scroll.normalizedPosition.x, pos);
                return true;
            }
            else if (le.eventName == "setCompActive" || le.eventName == "setCompInactive") {
                // The object is found by the component name logged in SetActive.
                var activeComp = Utils.GetChildComponentByName<Transform>(this, le.data, true);
                activeComp.gameObject.SetActive(le.eventName == "setCompActive");
                return true;
            }
            else if (le.eventName == "setItem") {
                var chapter = Utils.GetChildComponentByName<JournalItem>(this, le.data, true);
                SetItem(chapter);
                return true;
            }
        }

        // Any other event is left to the base handler.
        return base.HandlePlaybackEvent(logEvent);
    }
}
