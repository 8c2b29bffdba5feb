/*
 * Runs a naming game: each food item is shown with several labelled drop zones, one carrying the
 * item's own name and the others random distractors. Labels come from the Swedish table when the
 * game language is Swedish, and from the item's pretty name otherwise. The chosen labels are
 * logged as one string so playback can restore them, and after a hit the item is moved off-screen
 * once the next one is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameTheFood : SortTheFood {
  /// <summary>
  /// Each row pairs an item data name with its Swedish label; rows are searched in order and the
  /// first match with a non-blank label wins.
  /// </summary>
  string[][] swedishNames = new string[][] {
    new string[] { "Spirits"            , "Sprit"},
    new string[] { "Beer"               , "Öl"},
    new string[] { "Cigarettes"         , "Cigaretter"},
    new string[] { "Ghee"               , "Skirat smör"},
    new string[] { "Oil"                , "Olja"},
    new string[] { "Butter"             , "Smör"},
    new string[] { "Nuts"               , "Nötter"},
    new string[] { "Chips"              , "Chips"},
    new string[] { "Biscuit_Salty"      , "Salta kex"},
    new string[] { "Cheese"             , "Ost"},
    new string[] { "Chocolate_Bar"      , "Chokladkaka"},
    new string[] { "Buff_Sausage"       , "Buffelkorv"},
    new string[] { "Chicken"            , "Kyckling"},
    new string[] { "Dalmoth"            , "Linser"},
    new string[] { "Plain_Doughnut"     , "Vanlig munk"},
    new string[] { "Jery"               , "Sockerkringla"},
    new string[] { "Instant_Noodles"    , "Snabbnudlar"},
    new string[] { "Cheese_Balls"       , "Ostbollar"},
    new string[] { "Cream_Doughnut"     , "Gräddmunk"},
    new string[] { "Samosa"             , "Pirog"},
    new string[] { "Barfi"              , "Sockerkaka"},
    new string[] { "Biscuit_Sweet"      , "Söta kex"},
    new string[] { "Fries"              , "Pommes frites"},
    new string[] { "Mutton"             , "Fårkött"},
    new string[] { "Boiled_Egg"         , "Kokt ägg"},
    new string[] { "Burger"             , "Hamburgare"},
    new string[] { "Omelette"           , "Omelett"},
    new string[] { "Chicken_Sausage"    , "Kycklingkorv"},
    new string[] { "Roti"               , "Tunnbröd"},
    new string[] { "Legumes"            , "Bönor"},
    new string[] { "Chicken_Momo"       , "Kycklingdumpling"},
    new string[] { "Pizza"              , "Pizza"},
    new string[] { "Buff_Momo"          , "Buffeldumpling"},
    new string[] { "Cookie"             , "Kaka"},
    new string[] { "Pork"               , "Fläsk"},
    new string[] { "Milk"               , "Mjölk"},
    new string[] { "Curd"               , "Mjukost"},
    new string[] { "Corn"               , "Majs"},
    new string[] { "Grams_Chana"        , "Kikärtor"},
    new string[] { "Icecream"           , "Glass"},
    new string[] { "Veg_Momo"           , "Vegetarisk dumpling"},
    new string[] { "Chowmein_Veg"       , "Vegetarisk nudelgryta"},
    new string[] { "Fish"               , "Fisk"},
    new string[] { "Dhido"              , "Gröt"},
    new string[] { "Buffalo"            , "Buffel"},
    new string[] { "White_Bread"        , "Vitt bröd"},
    new string[] { "Pulses_Dal"         , "Dal"},
    new string[] { "Pickles"            , "Pickles"},
    new string[] { "Chayote_Ishkush"    , "Squash"},
    new string[] { "Spinach"            , "Spenat"},
    new string[] { "Broccoli"           , "Broccoli"},
    new string[] { "Ketchup"            , "Ketchup"},
    new string[] { "Cauliflower"        , "Blomkål"},
    new string[] { "Potato"             , "Potatis"},
    new string[] { "Banana"             , "Banan"},
    new string[] { "Eggplant"           , "Aubergin"},
    new string[] { "Bitter_Gourd"       , "Besk gurka"},
    new string[] { "Apple"              , "Äpple"},
    new string[] { "Orange"             , "Apelsin"},
    new string[] { "White_Rice_Cooked"  , "Vitt ris"},
    new string[] { "Bottle_Gourd"       , "Gurka"},
    new string[] { "Pumpkin"            , "Pumpa"},
    new string[] { "Cabbage"            , "Kål"},
    new string[] { "Salad"              , "Sallad"},
    new string[] { "Green_Grapes"       , "Vindruvor"},
    new string[] { "Mango"              , "Mango"},
    new string[] { "Softdrink"          , "Läsk"},
    new string[] { "Candies"            , "Godis"},
    new string[] { "Juice"              , "Juice"},
  };

  string GetSwedishNameIfApplicable(FoodItemData fid) {
    if (GameControl.instance.langCode == LanguageCode.SV) {
      foreach (string[] kvp in swedishNames) {
        // A blank label falls through to later rows and finally to prettyName.
        if (kvp[0]==fid.name && kvp[1].Trim()!="") {
          return kvp[1].Trim();
        }
      }
    }
    return fid.prettyName;
  }

  /// <summary>
  /// Zero means not yet counted; because only a positive count is cached, an empty container is
  /// recounted on every access.
  /// </summary>
  static int _foodItemCnt = 0;
  public static int foodItemCnt {
    get {
      // Counts the children of the NameTheFood screen held by ScreenPrefabManager, searched
      // including inactive objects, so it works before that screen is shown.
      int cnt = _foodItemCnt>0 ? _foodItemCnt :  ScreenPrefabManager.instance.GetComponentInChildren<NameTheFood>(true).foodItemContainer.transform.childCount;
      _foodItemCnt = cnt;
      return cnt;
    }
  }

  protected override FoodItem ShowNext() {
    FoodItem fi = base.ShowNext();
    if (!fi) return null;
    List<FoodItemData> alternativeDatas = FoodItemData.GetInstances();
    // Example: with three zones and correctPos 1, zones 0 and 2 get distractors and zone 1 gets
    // the item's own data.
    int correctPos = Random.Range(0, dropZones.Length);
    string dropZoneTexts = "";
    for (int itr=0; itr<dropZones.Length; itr++) {
      FoodItemData fid = fi.data;
      // Each draw is removed from the pool, so distractors never repeat and a draw equal to the
      // item's data cannot come up twice.
      if (itr!=correctPos) while (fid==fi.data) { fid = alternativeDatas[Random.Range(0, alternativeDatas.Count)]; alternativeDatas.Remove(fid); }
      string name = GetSwedishNameIfApplicable(fid);
      dropZoneTexts += name+"|";
      // The zone is named after the data name, and IsMatch compares it with the FoodItem's own
      // name, so a hit needs those two names to be equal.
      dropZones[itr].name = fid.name;
      dropZones[itr].SetText(name);
    }
    // Logged as, for example, A|B|C| with a trailing separator; the empty last entry is never read
    // by playback.
    AddLogEvent("dropZoneTexts", dropZoneTexts);
    return fi;
  }

  public override void OnRebuilt() {
    base.OnRebuilt();
    int itr=0;
    foreach (STFDropZone dropZone in GetComponentsInChildren<STFDropZone>()) {
      // Placeholder names Option0, Option1 and so on show in the editor until ShowNext relabels
      // the zones.
      dropZone.name = "Option"+(itr++);
      dropZone.SetText(dropZone.name);
		}
  }

  public override bool HandlesFoodItemData(FoodItemData fid) {
    foreach (string miniGameName in fid.inMiniGames) {
      // Returns true as soon as any listed mini-game name differs from this class's name; an item
      // with no names is never handled.
      if (miniGameName != GetType().Name) return true;
    }
    return false;
  }

  protected override bool IsMatch(FoodItem fi, STFDropZone dropZone) {
    return fi.name==dropZone.name;
  }

  protected override void OnHitAnimationDone(FoodItem fi) {
    base.OnHitAnimationDone(fi);
    // Parks the item at (-500, -500) so it leaves view; this runs after the base has already shown
    // the next item.
    fi.SetWorldPos(Vector2.one*-500);
  }

  public override bool HandlePlaybackEvent(LogEventBase logEvent) {
    ScreenBase.LogEvent le = logEvent as ScreenBase.LogEvent;
    if (le != null) {
      if (le.eventName=="dropZoneTexts") {
        string[] names = le.data.Split("|");
        int itr = 0;
        // Texts are assigned in the order the zones are returned, the same order ShowNext used to
        // build the string.
        foreach(STFDropZone dropZone in dropZones) {
          dropZone.SetText(names[itr++]);
        }
        return true;
      }
    }
    return base.HandlePlaybackEvent(logEvent);
  }
}
