/*
 * Rotates a heart part around Z between minAng and maxAng using a normalized value, and animates
 * that value through a list of targets at a fixed rate, optionally looping.
 */
using UnityEngine;

public class HeartPartRot : MonoBehaviour {
  public float startVal = 0;
  public bool invertAng;

  public float minAng = -90;
  public float maxAng = 90;
  public float speed = 1;
  public HeartPartRot Setup(float minAng, float maxAng, float speed) {
    this.minAng = minAng;
    this.maxAng = maxAng;
    this.speed = speed;
    return this;
  }

  int curTarget = -1;
  float[] targetVals;
  bool oscillate;
  float targetVal { get { return targetVals[curTarget%targetVals.Length]; } }
  float curVal;

  public void SetVal(float val) {
    // Example: val 0.5 with -90 and 90 gives 0 degrees; invertAng mirrors the angle.
    transform.localEulerAngles = new Vector3(0, 0, minAng+val*(maxAng-minAng))*(invertAng ? -1 : 1);
    curVal = val;
  }

  void Update() {
    if (curTarget < 0) return;

    if (curVal!=targetVal) {
      // speed is in normalized units per second, so speed 1 crosses the whole range in one second.
      float maxD = speed*Time.deltaTime;
      if (curVal<targetVal)
        curVal = Mathf.Min(curVal+maxD, targetVal);
      else
        curVal = Mathf.Max(curVal-maxD, targetVal);
      SetVal(curVal);
    } 
    if (curVal==targetVal) {
      if (curTarget<targetVals.Length-1) {
        curTarget++;
      } else {
        // -1 halts Update until Begin is called again.
        curTarget = oscillate ? 0 : -1;
      }

    }
  }

  public void Begin(float[] targetVals, bool oscillate) {
    this.targetVals = targetVals;
    this.oscillate = oscillate;
    curTarget = 0;
  }

  public void Begin(float targetVal) {
    Begin(new float[] { targetVal }, false);
  }
}
