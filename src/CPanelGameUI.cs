using UnityEngine;

/// <summary>
/// The game UI panel, on the object that carries the game UI's CanvasScaler.
/// </summary>
public class CPanelGameUI : MonoBehaviour
{
    public static CPanelGameUI Instance;

    void Awake()
    {
        Instance = this;
    }
}
