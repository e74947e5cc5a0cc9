// Stand-in for the TouchControlsKit package: the touch joystick is a device, so the host sets
// its axis.
using System.Collections.Generic;
using UnityEngine;

namespace TouchControlsKit
{
    public static class TCKInput
    {
        private static readonly Dictionary<string, Vector2> _axes = new Dictionary<string, Vector2>();

        public static Vector2 GetAxis(string controllerName)
        {
            return _axes.TryGetValue(controllerName, out var axis) ? axis : Vector2.zero;
        }

        public static void SetAxis(string controllerName, Vector2 axis)
        {
            _axes[controllerName] = axis;
        }

        public static float GetSensitivity(string controllerName)
        {
            // The kit's default: the project never changes a sensitivity.
            return 1;
        }
    }
}
