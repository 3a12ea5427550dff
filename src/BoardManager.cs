using System;
using UnityEngine;

/// <summary>
/// The board's cells: x to the right and y downward from the board's origin. The swap blocker
/// lets only the tutorial's pair swap while a guide step holds it.
/// </summary>
public class BoardManager : MonoBehaviour
{
    public static BoardManager main;

    public float cellSize = 1f;
    public GameObject prefabTutorialGuideCursor;

    GameObject tutorialGuideCursor;
    bool isSwapBlocked;
    Vector2Int swapAllowed1;
    Vector2Int swapAllowed2;

    void Awake()
    {
        main = this;
    }

    public Vector3 GetSlotPosition(int x, int y)
    {
        return transform.position + new Vector3(x * cellSize, -y * cellSize, 0);
    }

    public void SwapBlockerExceptControlPart(Vector2Int control1, Vector2Int control2)
    {
        isSwapBlocked = true;
        swapAllowed1 = control1;
        swapAllowed2 = control2;
    }

    public void ReleaseAllSwapBlocker()
    {
        isSwapBlocked = false;
        Destroy(tutorialGuideCursor);
    }

    /// <summary>
    /// While blocked only the control pair may swap, and none when a coordinate is -1.
    /// </summary>
    public bool IsSwapAllowed(Vector2Int from, Vector2Int to)
    {
        if (!isSwapBlocked)
        {
            return true;
        }
        if (swapAllowed1.x == -1 || swapAllowed1.y == -1 || swapAllowed2.x == -1 || swapAllowed2.y == -1)
        {
            return false;
        }
        return (Same(from, swapAllowed1) && Same(to, swapAllowed2)) || (Same(from, swapAllowed2) && Same(to, swapAllowed1));
    }

    static bool Same(Vector2Int a, Vector2Int b)
    {
        return a.x == b.x && a.y == b.y;
    }

    /// <summary>
    /// Places the cursor on the first cell, pointing to the second.
    /// </summary>
    public void CreateTutorialGuideCursor(Vector2Int from, Vector2Int to)
    {
        Destroy(tutorialGuideCursor);
        tutorialGuideCursor = Instantiate(prefabTutorialGuideCursor);
        tutorialGuideCursor.SetActive(true);
        tutorialGuideCursor.transform.SetParent(transform);
        tutorialGuideCursor.transform.position = GetSlotPosition(from.x, from.y);

        var direction = GetSlotPosition(to.x, to.y) - GetSlotPosition(from.x, from.y);
        tutorialGuideCursor.transform.localRotation = Quaternion.Euler(0, 0, (float)(Math.Atan2(direction.y, direction.x) * 180 / Math.PI));
    }
}
