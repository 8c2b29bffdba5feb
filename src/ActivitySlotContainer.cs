/*
 * Marks the child that holds a slot's dropped card.
 */
using UnityEngine;

public class ActivitySlotContainer : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
