/// <summary>
/// Effect names; SoundSFX plays the clip whose name matches the value's name.
/// </summary>
public enum SFXIndex
{
    ButtonClick,
}
