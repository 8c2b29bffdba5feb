/*
 * Builds and holds food item objects that can be dragged, each with one FoodSpriteInfo per
 * GraphicAlternative. BuildPrefab instantiates a FoodItem resource, loads a sprite, fill lookup
 * and mask for every alternative, and parks the result under a scene object named
 * FoodItemPrefabish; CreateInstance later copies those parked objects by name.
 * SetGraphicAlternative switches the displayed sprite and shows the caption text when no proper
 * sprite exists.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using System.Runtime.CompilerServices;


[Serializable] public class FoodSpriteInfo
{
    public Sprite sprite;
    /// <summary>
    /// Per-percent fill heights read by ContentFractionGame at indices 0 to 100.
    /// </summary>
    public float[] verticalFillPercentageLookup;
    public Sprite maskSprite;
    public bool hasProperSprite;
}

public class FoodItem : Draggable, ICanvasRaycastFilter
{
    public FoodItemData data;
    public List<FoodSpriteInfo> spriteInfos;
    public TextMeshProUGUI caption;

    //===============================================================================
    public FoodGroup foodGroup { get { return data.foodGroup; } }
    
    public FoodSpriteInfo spriteInfo;

    public Image image { get { return GetComponent<Image>(); } }

    private static Transform _wipPrefabContainer;
    /// <summary>
    /// Looked up by scene name once and then cached; GameObject.Find only returns active objects.
    /// </summary>
    private static Transform wipPrefabContainer { get { Transform wpc = _wipPrefabContainer ? _wipPrefabContainer : GameObject.Find("FoodItemPrefabish").transform; _wipPrefabContainer = wpc; return wpc; } }

    public GraphicAlternative graphicAlternative;
    public string assetName { get { return data ? data.name : null; } }

    //===============================================================================
    protected override void Start()
    {
        base.Start();
    }

    //===============================================================================
    public void SetGraphicAlternative(GraphicAlternative alt)
    {
        graphicAlternative = alt;

        // Indexes by the enum's integer value, so spriteInfos must be filled in that order, which
        // holds as long as Utils.graphicAlternatives lists the values in enum order.
        spriteInfo = spriteInfos[(int)alt];
        image.sprite = spriteInfo.sprite;

        caption.gameObject.SetActive(!spriteInfo.hasProperSprite);

        GetComponent<DropShadow>().enabled = alt == GraphicAlternative.AltA;
    }

    //-----------------
    FoodSpriteInfo CreateSpriteInfo(GraphicAlternative alt)
    {
        FoodSpriteInfo result = new FoodSpriteInfo();
        string path = Paths.graphicsFoodItems + alt.ToString() + "/" + data.name;

        // Falls back to the current image sprite when the file is missing; that only counts as an
        // error for items used in some mini game.
        result.sprite = Utils.TryLoadSprite(path, image.sprite, out result.hasProperSprite);

        if (data.inMiniGames.Count > 0 && !result.hasProperSprite)
            Debug.LogError("No sprite:" + path);

        result.verticalFillPercentageLookup = Utils.GetFillPercentageLookup(result.sprite.texture);
        // Writes a mask texture beside the sprite before loading it back with the _Mask suffix, so
        // these two steps must stay in this order.
        Utils.CreateMaskTexture(result.sprite.texture, Paths.resourcesRoot + path);
        result.maskSprite = Utils.TryLoadSprite(path + "_Mask", null);


        return result;
    }

    //===============================================================================
    public static void BuildPrefab(FoodItemData data)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load(Paths.prefabs + "FoodItem"));
        go.transform.SetParent(wipPrefabContainer);
        go.name = data.name;

        FoodItem fi = go.GetComponent<FoodItem>();
        fi.data = data;
        fi.caption = fi.GetComponentInChildren<TextMeshProUGUI>();
        fi.caption.text = data.prettyName;

        fi.spriteInfos = new List<FoodSpriteInfo>();
        foreach (GraphicAlternative ga in Utils.graphicAlternatives)
            fi.spriteInfos.Add(fi.CreateSpriteInfo(ga));

        fi.SetGraphicAlternative(GraphicAlternative.AltA);

        fi.sfxPickup = Utils.TryLoadAsset<AudioClip>(Paths.audioSfx + data.sfxPickup, fi.sfxPickup);
    }

    public static void ClearPrefabs()
    {
        Utils.RemoveAllChildren(wipPrefabContainer);
    }


    //===============================================================================
    public static FoodItem CreateInstance(string name)
    {
        //===============================================================================
        for (int i = 0; i < wipPrefabContainer.childCount; i++)
        {
            Transform trans = wipPrefabContainer.GetChild(i);
            if (trans.name == name)
            {
                // Copies the first parked object whose name matches exactly and resets the name,
                // which Instantiate would otherwise suffix; with no match it logs an error and
                // returns null.
                FoodItem result = Instantiate(trans.gameObject).GetComponent<FoodItem>();
                result.name = name;
                return result;
            }
        }
        Debug.LogError("FoodItem " + name + "saknas");
        return null;
    }

    //-----------------
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        // Requires a FoodDragDropGame among the parents.
        GetComponentInParent<FoodDragDropGame>().OnBeginDrag(this);
    }


    //-----------------
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // Accepts every point, so no pixel inside the rect is excluded.
        return true;
    }

}
