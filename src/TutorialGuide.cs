/*
 * Runs a board tutorial over the current map's tutorial guide list, placing highlight masks on
 * each step's listed slots and limiting swaps to that step's control pair. StartGuide locks
 * orientation and starts a coroutine that copies the game UI scaler, waits a frame and builds the
 * first step. NextGuide advances and rebuilds masks until the list ends, then unlocks orientation,
 * releases swap blockers and hides the guide. Highlight-only steps advance through
 * NextGuideWhenOnlyHighlightGuide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutorialGuide : MonoBehaviour
{
	public Canvas CurrentCanvas;

    public bool isGuidePlaying = false;
    private int currentGuideIndex;

    List<GameObject> listMask = new List<GameObject>();
    public GameObject prefabMask;
    CanvasScaler CurrentCanvasScaler;
    public GameObject ObjEnableChecker;

    public void StartGuide()
    {
        Utils.DeviceOrientationLock(true);

        isGuidePlaying = true;
        currentGuideIndex = 0;

        gameObject.SetActive(true);
        ObjEnableChecker.SetActive(false);

        StartCoroutine(ProcessStartGuide());
    }

    IEnumerator ProcessStartGuide()
    {
		CurrentCanvasScaler = GetComponent<CanvasScaler>();
        CurrentCanvas.worldCamera = GameMain.main.UIGameCamera;

        CanvasScaler fromCanvasScaler = CPanelGameUI.Instance.GetComponent<CanvasScaler>();
        if (fromCanvasScaler != null && CurrentCanvasScaler != null)
        {
            CurrentCanvasScaler.scaleFactor = fromCanvasScaler.scaleFactor;
            CurrentCanvasScaler.matchWidthOrHeight = fromCanvasScaler.matchWidthOrHeight;
            CurrentCanvasScaler.referenceResolution = fromCanvasScaler.referenceResolution;
        }

        // Waits one frame after copying the scaler settings before enabling the canvas, setting
        // layers and placing masks.
        yield return null;

        CurrentCanvas.enabled = true;
        Utils.SetLayers(gameObject, GameMain.main.UIGameCamera.gameObject.layer);

        MakeMaskObject();
    }

    public void NextGuide()
    {
        currentGuideIndex += 1;

        // Past the last step the guide ends here and no new masks are built.
        if(MapData.main.CurrentMapBoardData.listTutorialGuide.Count <= currentGuideIndex)
        {
            Utils.DeviceOrientationLock(false);

			isGuidePlaying = false;
            BoardManager.main.ReleaseAllSwapBlocker();
            CurrentCanvas.enabled = false;
			gameObject.SetActive(false);

			return;
		}

        foreach (var maskObj in listMask)
        {
            Destroy(maskObj);
        }
        listMask.Clear();

        MakeMaskObject();
    }

	private void MakeMaskObject() 
	{
        var data = MapData.main.CurrentMapBoardData.listTutorialGuide[currentGuideIndex];
		foreach (var item in data.TutoHighlight) 
		{
			GameObject go = Instantiate(prefabMask);
            go.SetActive(true);
            go.transform.SetParent(gameObject.transform);

            // The slot's world position goes through the main camera's viewport into the UI
            // camera's world space, then local z is zeroed so the mask sits on the canvas plane.
            go.transform.position = GameMain.main.UIGameCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(BoardManager.main.GetSlotPosition(item.x, item.y)));
            go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0);

			// Masks are scaled 1.4 in portrait and 2 in any other orientation.
			if (MonoSingleton<UIManager>.Instance.CurrentOrientationLandscapeOrPortrait == ScreenOrientation.Portrait)
			{
				go.transform.localScale = Vector3.one * 1.4f;
			}
			else
			{
				go.transform.localScale = Vector3.one * 2f;
			}

			listMask.Add(go);
		}

        if(IsThereControlGuide())
        {
            BoardManager.main.CreateTutorialGuideCursor(data.TutoControl1, data.TutoControl2);
        }

		// Runs for highlight-only steps too, passing their -1 coordinates on.
		BoardManager.main.SwapBlockerExceptControlPart(data.TutoControl1, data.TutoControl2);
	}

	public void NextGuideWhenOnlyHighlightGuide()
	{
		if (isGuidePlaying && !IsThereControlGuide())
		{
            NextGuide();
        }
    }

    public bool IsThereControlGuide()
    {
        var data = MapData.main.CurrentMapBoardData.listTutorialGuide[currentGuideIndex];
        // A -1 in any coordinate of either control slot marks a highlight-only step.
        if(data.TutoControl1.x == -1 ||
           data.TutoControl1.y == -1 ||
           data.TutoControl2.x == -1 || 
           data.TutoControl2.y == -1)
        {
            return false;
        }

        return true;
    }

    public MapDataTutorialGuide GetCurrentTutorialGuide()
    {
        return MapData.main.CurrentMapBoardData.listTutorialGuide[currentGuideIndex];
    }

    /// <summary>
    /// Destroys the masks but leaves their references in listMask until NextGuide clears it.
    /// </summary>
    public void RemoveAllHighlight()
    {
        foreach(var item in listMask)
        {
            Destroy(item);
        }
    }
}
