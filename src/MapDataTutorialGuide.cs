using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tutorial step: the highlighted cells and the pair to swap, -1 for a highlight-only step.
/// </summary>
[Serializable]
public class MapDataTutorialGuide
{
    public List<Vector2Int> TutoHighlight = new List<Vector2Int>();
    public Vector2Int TutoControl1;
    public Vector2Int TutoControl2;
}
