/*
 * Empty marker; FoodSorter finds its drop zones beneath this component.
 */
using UnityEngine;

public class STFRack : MonoBehaviour {
  void Start() {
    
  }

  void Update() {
    
  }
}
