/*
 * Empty property attribute for marking fields; it has no behaviour of its own.
 */
using UnityEngine;

public class EditorReadOnlyAttribute : PropertyAttribute
{ }
