/*
 * Loads a game level that starts a tutorial guide. It checks that the guide masks the guided cells
 * and allows only the guided swap. On its last step the guide must hide itself, restore
 * auto-rotation and allow every swap again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : World
{
    static Vector2Int Cell(int x, int y) => new Vector2Int(x, y);

    [Fact]
    public void GuideMasksCellsBlocksSwapsAndReleasesTheBoardAtTheEnd()
    {
        Program.LoadScene("game", 1);
        // The guide's canvas scaler follows the game UI's, so the factor of 2 set here must appear
        // on the guide.
        CPanelGameUI.Instance.GetComponent<CanvasScaler>().scaleFactor = 2;
        GameLoop.Frame();
        var guide = GameMain.main.tutorialGuide;
        Assert.True(guide.isGuidePlaying);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        GameLoop.Frame();

        Assert.True(guide.CurrentCanvas.enabled);
        Assert.Equal(2, guide.GetComponent<CanvasScaler>().scaleFactor);
        var masks = guide.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name.StartsWith("prefabMask")).ToList();
        Assert.Equal(4, masks.Count);
        // The first mask sits on slot (2,3) at scale 1.4, and only the guided swap of (3,3) with
        // (3,2) is allowed.
        var slot = BoardManager.main.GetSlotPosition(2, 3);
        Assert.Equal(slot.x, masks[0].position.x, 3);
        Assert.Equal(slot.y, masks[0].position.y, 3);
        Assert.Equal(1.4f, masks[0].localScale.x);
        Assert.Contains(BoardManager.main.transform.Cast<Transform>(), t => t.name.StartsWith("prefabTutorialGuideCursor"));
        Assert.True(BoardManager.main.IsSwapAllowed(Cell(3, 3), Cell(3, 2)));
        Assert.False(BoardManager.main.IsSwapAllowed(Cell(2, 3), Cell(3, 3)));

        guide.NextGuideWhenOnlyHighlightGuide();
        Assert.True(guide.IsThereControlGuide());

        // After the next step one mask remains and the earlier swap is blocked.
        guide.NextGuide();
        GameLoop.Frame();
        Assert.Single(guide.transform.Cast<Transform>(), t => t.gameObject.activeSelf && t.name.StartsWith("prefabMask"));
        Assert.False(BoardManager.main.IsSwapAllowed(Cell(3, 3), Cell(3, 2)));

        guide.NextGuideWhenOnlyHighlightGuide();
        Assert.False(guide.isGuidePlaying);
        Assert.False(guide.gameObject.activeSelf);
        Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
        Assert.True(BoardManager.main.IsSwapAllowed(Cell(0, 0), Cell(0, 1)));
    }
}
