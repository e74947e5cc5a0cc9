/*
 * Lazily created single holder of a fixed palette of ten opaque colours, read by index.
 */
using UnityEngine;
using System.Collections.Generic;
public class ColorsManager 
{
    private static ColorsManager _colorsManager;
    private ColorsManager()
    {
        _colors.Add(new Color32(204, 39, 56, 255)); 
        _colors.Add(new Color32(248, 168, 0, 255)); 
        _colors.Add(new Color32(41, 128, 185, 255));
        _colors.Add(new Color32(0, 160, 55, 255));
        _colors.Add(new Color32(255, 80, 53, 255));
        _colors.Add(new Color32(52, 71, 187, 255));
        _colors.Add(new Color32(38, 192, 171, 255));
        _colors.Add(new Color32(194, 92, 203, 255));
        _colors.Add(new Color32(229, 71, 116, 255));
        _colors.Add(new Color32(207, 119, 15, 255));
    }

    public static ColorsManager Instance
    {
        get
        {
            if (_colorsManager == null)
            {
                _colorsManager = new ColorsManager();
            }
            return _colorsManager;
        }
    }

    /// <summary>
    /// Field initializers run before the constructor body, so this list already exists when the
    /// constructor adds to it.
    /// </summary>
    private List<Color> _colors = new List<Color>();

    public int Count => _colors.Count;
    public Color GetColor(int currentColor)
    {
        // Out-of-range indices are clamped rather than thrown: -1 gives the first colour and 12
        // gives the last (index 9).
        return _colors[Mathf.Clamp(currentColor, 0, _colors.Count - 1)];
    }
}
