/*
 * Holds build values shown read-only in the Inspector, through a scene instance found once and
 * then cached.
 */
using UnityEngine;

public class BuildUtils : MonoBehaviour {



    public const int MASTER_BUILD = 8;
    [EditorReadOnly] public int buildIdx;
    [EditorReadOnly] public string buildVersion = "";

    private static BuildUtils _instance;
    public static BuildUtils instance => _instance = _instance ? _instance : FindObjectOfType<BuildUtils>();
}
