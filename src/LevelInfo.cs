/*
 * Holds a name, three numeric settings and a ThreadInfo array.
 */
using UnityEngine;

public class LevelInfo
{
    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    public string name = string.Empty;

    public int jumpGraphics;
    public double startHeight;
    public int cameraType;
    public ThreadInfo[] threadInfos;
}
