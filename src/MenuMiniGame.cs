using UnityEngine;

public class MenuMiniGame : ScreenBase {
    public static bool isOnTop => ScreenStack.top is MenuMiniGame;

    ButtonScreenSelect[] buttons => GetComponentsInChildren<ButtonScreenSelect>(true);

    /// <summary>
    /// Refreshes the menu if it is the top screen.
    /// </summary>
    public static void TryRefresh() {
        var menu = ScreenStack.top as MenuMiniGame;
        if (menu) menu.Refresh();
    }

    /// <summary>
    /// A game can be chosen only once it is unlocked.
    /// </summary>
    void Refresh() {
        foreach (var btn in buttons) {
            btn.SetInteractable(MiniGameStats.Get(btn.name).unlocked);
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        Refresh();
    }

    /// <summary>
    /// One button per game in the fixed order, copied from the first button, which is the template.
    /// </summary>
    public override void Rebuild() {
        base.Rebuild();

        ButtonScreenSelect template = GetComponentInChildren<ButtonScreenSelect>(true);
        Transform container = template.transform.parent;
        template.transform.SetParent(transform);
        Utils.RemoveAllChildren(container);

        foreach (var gameType in GameControl.orderedMiniGameTypes) {
            var btn = Instantiate(template.gameObject).GetComponent<ButtonScreenSelect>();
            btn.name = gameType.Name;
            btn.InitComponents();
            btn.caption.text = GameControl.language.GetScreenTexts(gameType).prettyName;
            btn.transform.SetParent(container);
        }

        DestroyImmediate(template.gameObject);
    }
}
