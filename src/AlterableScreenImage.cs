/*
 * Image whose sprite changes with the graphic alternative. The sprite is loaded from a base
 * folder, then the alternative's name, then the GameObject's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlterableScreenImage : Image {


    /// <summary>
    /// A ScreenBase ancestor takes precedence over TopCanvas. With neither, an error is logged and
    /// the base is empty, so the path starts with a slash.
    /// </summary>
    string GetGraphicsBasePath() {
        var screenBase = GetComponentInParent<ScreenBase>(true);
        if (screenBase)  {
            return screenBase.GetGraphicsPath();
        } 

        if (GetComponentInParent<TopCanvas>())  {
            return Paths.graphicsInterface + typeof(TopCanvas).Name;
        }

        Debug.LogError(this + " must have a ancestor of type " + typeof(ScreenBase).Name + " or " + typeof(TopCanvas).Name);
        return "";
    }

    void SetAlternative(GraphicAlternative alt) {
        // For example, an object named Logo loads base/AltA/Logo. On failure the old sprite stays
        // and an error is logged.
        var path = GetGraphicsBasePath() + "/" + alt.ToString() + "/" + name;
        var sprite = Utils.TryLoadSprite(path, null);
        if (sprite) {
            sprite.name = name;
            this.sprite = sprite;
        } else {
            Debug.LogError(this + " failed to load sprite from '" + path + "'");
        }
    }

    /// <summary>
    /// Includes inactive descendants.
    /// </summary>
    static void _SetAlternative(Component parent, GraphicAlternative alt) {
        var graphs = parent.GetComponentsInChildren<AlterableScreenImage>(true);
        foreach (var graph in graphs) {
            graph.SetAlternative(alt);
        }
    }

    public static void SetAlternative(ScreenBase screen, GraphicAlternative alt) {
        AlterableScreenImage._SetAlternative(screen, alt);
    }

    public static void SetAlternative(TopCanvas topCanvas, GraphicAlternative alt) {
        AlterableScreenImage._SetAlternative(topCanvas, alt);
    }
}
