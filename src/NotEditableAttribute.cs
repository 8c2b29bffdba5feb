/*
 * Empty property attribute that only marks a field; it adds no members.
 */
using UnityEngine;

public class NotEditableAttribute : PropertyAttribute { }
