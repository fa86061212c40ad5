/*
 * Carries no data; a property drawer can key on it to draw fields.
 */
using UnityEngine;

public class LocalizeStringAttribute : PropertyAttribute
{

}
