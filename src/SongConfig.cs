/*
 * Holds song timing and sound settings that OnFadedOut passes to StartJumpGame.
 */
using UnityEngine;
public class SongConfig {
    public double timeAdjuster;
    public double songButtonAdjust;
    public double offset;
    public double timeAdjusterPerSec;
    public string hitSound;
    public string missSound;
    public int playOver;
} //SongConfig
