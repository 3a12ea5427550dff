/// <summary>
/// Picks which first-time explanation TutorialBlockerEvent.StartBlockerEvent shows; EventSpin is
/// its only value.
/// </summary>
public enum TutorialBlockerType
{
    EventSpin,
}
