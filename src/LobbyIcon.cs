using UnityEngine;

/// <summary>
/// Base of the lobby's icons.
/// </summary>
public class LobbyIcon : MonoBehaviour
{
}
