/*
 * Pulses an object's scale like a heartbeat: it eases through a cycle of target scales at
 * per-phase speeds, then rests before repeating.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pacemaker : MonoBehaviour {
  public float mainSpeed = 1;
  public float restTime = 0.5f;
  [System.Serializable]
  public class Phase {
    public float tgtScale = 1;
    public float speed = 1;
    public Phase(float tgtScale, float speed) {
      this.tgtScale = tgtScale;
      this.speed = speed;
    }

  }
  public List<Phase> phases;
  float curScale = 1;
  float restUntilTime;
  int phaseItr;

  void Start() {
    // Overwrites any phases set in the inspector: shrink to 0.95, swell to 1.1, settle at 1.
    phases = new List<Phase>() { new Phase(0.95f, 0.8f), new Phase(1.1f, 0.5f), new Phase(1, 0.5f) };
  }

  void Update() {
    if (phases.Count==0 || Time.time<restUntilTime) return;

    Phase phase = phases[phaseItr%phases.Count];
    float tgtScale = phase.tgtScale;
    float speed = phase.speed*mainSpeed*Time.deltaTime;

    if (curScale<tgtScale)
      curScale = Mathf.Min(tgtScale, curScale+speed);
    else if (curScale>tgtScale) 
      curScale = Mathf.Max(tgtScale, curScale-speed);
    if (curScale == tgtScale) {
      phaseItr++;
      if (phaseItr>=phases.Count) {
        phaseItr=0;
        // The rest shrinks as mainSpeed grows; restTime 0.5 at mainSpeed 1 rests about 0.17
        // seconds.
        restUntilTime = Time.time + restTime/(3*mainSpeed);
      }
    }
    transform.localScale = Vector3.one*curScale;
  }
}
