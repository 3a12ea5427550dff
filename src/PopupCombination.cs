/// <summary>
/// Base of the notice popups.
/// </summary>
public class PopupCombination : Popup
{
}
