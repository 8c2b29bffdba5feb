using UnityEngine;

/// <summary>
/// Holds one inactive template per screen, named after the screen's type.
/// </summary>
public class ScreenPrefabManager : MonoBehaviour {
    static ScreenPrefabManager _instance;
    public static ScreenPrefabManager instance => _instance = _instance ? _instance : FindObjectOfType<ScreenPrefabManager>(true);

    /// <summary>
    /// Copies the template of that name and pushes the copy on the screen stack.
    /// </summary>
    public static ScreenBase CreateInstance(string name) {
        Transform template = instance.transform.Find(name);
        ScreenBase screen = Instantiate(template.gameObject).GetComponent<ScreenBase>();
        screen.name = name;
        ScreenStack.Push(screen);
        return screen;
    }

    public static T CreateInstance<T>() where T : ScreenBase {
        return (T)CreateInstance(typeof(T).Name);
    }

    /// <summary>
    /// The editor's rebuild: the food item prefabs first, since the food games copy them. A template
    /// is active only while it is rebuilt, so lookups that skip inactive objects find its parts.
    /// </summary>
    public void Rebuild() {
        FoodItem.ClearPrefabs();
        foreach (FoodItemData fid in FoodItemData.GetInstances()) {
            FoodItem.BuildPrefab(fid);
        }

        foreach (ScreenBase screen in GetComponentsInChildren<ScreenBase>(true)) {
            screen.gameObject.SetActive(true);
            screen.Rebuild();
            screen.gameObject.SetActive(false);
        }
    }
}
