/*
 * A level's data as JsonUtility reads it: its list of tutorial guide steps.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MapBoardData
{
    public List<MapDataTutorialGuide> listTutorialGuide = new List<MapDataTutorialGuide>();
}
