using UnityEngine;

/// <summary>
/// The minimum font sizes are worked out once per language, for the primary and the secondary
/// font; OptionManager clears these flags when the language changes.
/// </summary>
public class FontSetter : MonoBehaviour
{
    public static bool didSetMinimumFontSize = false;
    public static bool didSetMinimumFontSizeForSecondary = false;
}
