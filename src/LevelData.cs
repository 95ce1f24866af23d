using System;

// One focus change of an area; dateTimeString is DateTime.ToBinary.
[Serializable]
public class LevelData
{
    public long dateTimeString;
    public bool focus;

    public LevelData()
    {
    }

    public LevelData(long _dateTimeString, bool _focus)
    {
        dateTimeString = _dateTimeString;
        focus = _focus;
    }
}
