/*
 * Marker; Heart shows the child whose name matches its state.
 */
using UnityEngine;

public class HeartStateImage : MonoBehaviour {
}
