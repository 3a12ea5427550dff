// Stand-in for Unity's UI components (UnityEngine.UI: Text, Image, GridLayoutGroup, CanvasScaler): they hold their values, nothing is drawn.
namespace UnityEngine.UI;

public class Text : Behaviour
{
    public string text;
}

public class Image : Behaviour
{
    public Sprite sprite;

    // No renderer here: nothing to resize.
    public void SetNativeSize()
    {
    }
}

public class GridLayoutGroup : Behaviour
{
}

public class CanvasScaler : Behaviour
{
    public float scaleFactor = 1;
    public float matchWidthOrHeight;
    public Vector2 referenceResolution;
}
