/*
 * Component with no members, serving only as a type to attach to an object.
 */
using UnityEngine;

public class FoodItemContainer : MonoBehaviour
{

}
