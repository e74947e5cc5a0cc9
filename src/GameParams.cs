/*
 * Round length in seconds, 80 by default, read by Game when it wakes.
 */
using UnityEngine;

public static class GameParams
{
    public static float GameTime { get; set; } = 80;
}
