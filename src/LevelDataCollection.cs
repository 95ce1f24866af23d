/*
 * A serializable list of LevelData entries plus the hyper mode time left.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LevelDataCollection
{
    public List<LevelData> list = new List<LevelData>();
    public float hyperModeLeft;
}
