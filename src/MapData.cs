using UnityEngine;

/// <summary>
/// The level being played, read from its level file under Resources/Map/.
/// </summary>
public class MapData : MonoBehaviour
{
    public static MapData main;

    public int gid;
    public MapBoardData CurrentMapBoardData;

    void Awake()
    {
        main = this;
    }

    public void LoadMap(int gid)
    {
        this.gid = gid;
        var levelFile = Resources.Load<TextAsset>("Map/" + gid);
        CurrentMapBoardData = JsonUtility.FromJson<MapBoardData>(levelFile.text);
    }
}
