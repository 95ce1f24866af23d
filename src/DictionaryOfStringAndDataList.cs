/*
 * A serializable dictionary from string keys to LevelDataCollection records.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DictionaryOfStringAndDataList : Dictionary<string, LevelDataCollection>
{
}
