using System.Runtime.InteropServices;

/// <summary>
/// iOS clipboard through the native plugin of the iOS build.
/// </summary>
class IOSBoard : IBoard
{
	[DllImport("__Internal")]
	static extern void SetText_(string str);
	[DllImport("__Internal")]
	static extern string GetText_();

	public void SetText(string str)
	{
		SetText_(str);
	}

	public string GetText()
	{
		return GetText_();
	}
}
