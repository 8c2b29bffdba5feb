// Stand-in for the UI drop-shadow effect: a plain component that is switched on and off; the
// shadow itself is the renderer's part.
public class DropShadow : UnityEngine.MonoBehaviour { }
