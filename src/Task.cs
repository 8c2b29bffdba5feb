/*
 * A serializable record of one task: start, interaction start and end times, its name, a result
 * data string and a success flag.
 */
using UnityEngine;

[System.Serializable]
public class Task
{
    public long startTime, interactionStartTime, endTime;
    public string resultData;
    public string name;
    public bool successful;
}
