/// <summary>
/// Holds a set of numeric tuning values as public fields, with no logic of its own; the empty
/// constructor leaves every double at 0.0 and every int at 0 until a caller assigns them.
/// </summary>
public class ThreadInfo
{
    public double start;
    public double min;
    public double max;

    public double platformChance; 
    public double platformChanceChange;
    public double platformChanceChangeMaxDist;
    public int holeSkip; 
    public int holeSize; 
    public double holeSkipReduce; 
    public double holeSizeReduce;
    
    public double minGain;
    public double maxGain;
    public double maxGainChange;
    public double gainChangeChance;
    public double minGainForDrop;
    public double collectableChance;
    public double upgradeChance;
    public double highChance;

    public ThreadInfo()
    {

    }
}
