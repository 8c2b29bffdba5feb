/*
 * Defines the draggable activity cards: the localized type catalogue, template building and
 * cloning, and moving cards between shelf and slots. BuildPrefabs makes one template per type
 * under a scene container found by name, with sprites for each graphic alternative. CreateInstance
 * clones a template by type name and sets its duration caption, clock sprite and score.
 * GoToTransform puts a card into a target, either at once or through an animation that ends in the
 * same snap, and re-enables dragging.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Activity : Draggable {
    /// <summary>
    /// Catalogue entry. The intensity (0, 1 or 2) also multiplies the duration into the score.
    /// </summary>
    [Serializable]
    public class Type {
        public string   name;
        public int      intensity;
        public Type(string name, int intensity) {
            this.name       = name;
            this.intensity  = intensity;
        }        
    }

    /// <summary>
    /// Intensity times minutes. ActivityDay sums this against a daily need of 120.
    /// </summary>
    public int                  score;
    public Image                image;
    public Image                clock;
    public TextMeshProUGUI      caption;
    public List<Sprite>         sprites;
	public List<Sprite>         bgSprites;
    public Transform            homeTransform;

    static List<Type> _types;
    /// <summary>
    /// Built once, on first read, from the localization code. GB and SE each have 5 types at
    /// intensity 0 and 6 each at intensities 1 and 2. For any other code the list stays null, and
    /// the next read checks again.
    /// </summary>
    public  static List<Type> types {
        get {
            if (_types == null) {
                if (GameControl.localizationCode == CultureCode.GB) {
                    _types = new List<Type>(new Type[] {
                        new Type("Chess",     0),
                        new Type("Gaming",    0),
                        new Type("Nap",       0),
                        new Type("Reading",   0),
                        new Type("TV",        0),

                        new Type("Chores",    1),
                        new Type("Cricket",   1),
                        new Type("Cycling",   1),
                        new Type("Gardening", 1),
                        new Type("Volleyball", 1),
                        new Type("Walking",   1),

                        new Type("Basketball",2),
                        new Type("Carring",   2),
                        new Type("Dancing",   2),
                        new Type("Football",  2),
                        new Type("Running",   2),
                        new Type("Swimming",  2)
                    });
                } else if (GameControl.localizationCode == CultureCode.SE) {
                    _types = new List<Type>(new Type[] {
                        new Type("Chess",     0),
                        new Type("Gaming",    0),
                        new Type("Nap",       0),
                        new Type("Reading",   0),
                        new Type("TV",        0),

                        new Type("Shopping",  1),
                        new Type("Discgolf",  1),
                        new Type("Cycling",   1),
                        new Type("Lawnmower", 1),
                        new Type("Cooking",  1),
                        new Type("Walking",   1),

                        new Type("Hockey",    2),
                        new Type("Weight",    2),
                        new Type("Dancing",   2),
                        new Type("Football",  2),
                        new Type("Running",   2),
                        new Type("Bandy",     2)
                    });
                }
            }
            return _types;
        }
    }

    static Transform _wipPrefabContainer;
    /// <summary>
    /// Caches the scene object named ActivityPrefabish. If that Transform is destroyed, Unity's
    /// null check makes the next read look it up again.
    /// </summary>
    public static Transform wipPrefabContainer {
        get {
            var result = _wipPrefabContainer ? 
                         _wipPrefabContainer : 
                         GameObject.Find("ActivityPrefabish").transform;
            _wipPrefabContainer = result;
            return result;
        }
    }

    public Type type;

    protected override void Start() {
        base.Start();
        homeTransform = transform.parent;
    }

    /// <summary>
    /// When animated, an FxMoveToTransform tween that also scales runs and then calls this method
    /// unanimated. Both paths therefore end the same way: reparent, zero position, unit scale,
    /// dragging enabled, then doWhenDone.
    /// </summary>
    public void GoToTransform(Transform trans, bool animate = false, Action doWhenDone = null) {
        if (animate) {
            FxMoveToTransform.Begin(gameObject, trans, delegate() {
                GoToTransform(trans, false, doWhenDone);
            }).scaleAsWell = true;
        } else {
            SetParent(trans);
            SetLocalPosition(Vector3.zero);
            SetLocalScale(Vector3.one);
            EnableDragStart(true);
            if (doWhenDone != null) {
                doWhenDone();
            }
        }
    }

    public GraphicAlternative graphicAlternative;
    /// <summary>
    /// The sprite lists are filled in Utils.graphicAlternatives order, so each enum value must
    /// equal its position there.
    /// </summary>
    public void SetGraphicAlternative(GraphicAlternative alt)
    {
        this.graphicAlternative = alt;
        image.sprite = sprites[(int)alt];
        GetComponent<Image>().sprite = bgSprites[(int)alt];
    }

    /// <summary>
    /// Falls back to the folder's "default" sprite, which is loaded on every call because arguments
    /// are evaluated first. The result is renamed to name.
    /// </summary>
    static Sprite GetImageSprite(string name, GraphicAlternative alt) {
        var folder = Paths.graphicsActivities + alt.ToString() + "/";
        var result = Utils.TryLoadSprite(folder + name,      Utils.TryLoadSprite(folder + "default", null));
        result.name = name;
        return result;
    }

    /// <summary>
    /// The template is named exactly as the type so CreateInstance can find it. It loads one
    /// foreground sprite and one background sprite per alternative and starts showing AltA.
    /// </summary>
    static void BuildPrefab(Type type) {
        GameObject wrapper = (GameObject)Instantiate(Resources.Load(Paths.prefabs + "Activity"));
        wrapper.transform.SetParent(Activity.wipPrefabContainer);

        wrapper.name = type.name;
        var act = wrapper.GetComponent<Activity>();
        act.type = type;
        act.caption = act.GetComponentInChildren<TextMeshProUGUI>(true);

        act.image = Utils.GetChildComponentByName<Image>(act, "Image", true);  // Inte det bästa men funkar
        act.clock = Utils.GetChildComponentByName<Image>(act, "Clock", true);

        act.sprites = new List<Sprite>();
		act.bgSprites = new List<Sprite> ();

        foreach (var alt in Utils.graphicAlternatives) {
            act.sprites.Add(GetImageSprite(type.name, alt));
            act.bgSprites.Add(GetImageSprite("ActivityBackground", alt));
        }

        act.SetGraphicAlternative(GraphicAlternative.AltA);
    }

    public static void BuildPrefabs() {
        Utils.RemoveAllChildren(wipPrefabContainer);

        foreach (var t in Activity.types) {
            Activity.BuildPrefab(t);
        }
    }

    /// <summary>
    /// Searches the templates by name. For example, Running at 30 minutes becomes "Running30" with
    /// sprite "clock_30" and, at intensity 2, score 60. If no template has that name, an error is
    /// logged and null is returned.
    /// </summary>
    public static Activity CreateInstance(Type type, int durationMinutes) {
        var wipContainer = Activity.wipPrefabContainer;
        
        for (int i = 0; i < wipContainer.childCount; i++) {
            var wipPrefab = wipContainer.GetChild(i);
            if (wipPrefab.name == type.name) {
                var instance = Instantiate(wipPrefab.gameObject).GetComponent<Activity>();
                instance.name  = type.name + durationMinutes;
                instance.caption.text = Language.Format(GameControl.language.activityDurationFmt, durationMinutes);
                if (instance.clock) {
                    instance.clock.sprite  = Utils.TryLoadSprite(Paths.graphicsActivities + "clock_" + durationMinutes, null);
                }
                instance.score = type.intensity * durationMinutes;
                return instance;
            }
        }

        Debug.LogError("Activity " + type.name + "saknas");
        return null;
    }

    public override void OnBeginDrag(PointerEventData eventData) {
        base.OnBeginDrag(eventData);
        GetComponentInParent<Activate>().OnBeginDrag(this);
    }
}
