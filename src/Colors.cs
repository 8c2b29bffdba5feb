/*
 * Converts the two stored HTML color strings into Unity Colors. Each property read parses the
 * string again, and black is returned when parsing fails.
 */
using UnityEngine;

public class Colors
{
    public static readonly string redTextHtml = "#ab3433";
    public static readonly string greenTextHtml = "#2e8885";

    public static Color redText { get { return GetFromHtmlString(redTextHtml); } }
    public static Color greenText { get { return GetFromHtmlString(greenTextHtml); } }

    public static Color GetFromHtmlString(string str)
    {
        if (!ColorUtility.TryParseHtmlString(str, out var c))
        {
            return Color.black;
        }

        else return c;
    }
}
