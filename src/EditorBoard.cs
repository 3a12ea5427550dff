/*
 * Clipboard text access through Unity's GUIUtility.systemCopyBuffer, picked for editor builds.
 */
using UnityEngine;

class EditorBoard : IBoard
{
	public void SetText(string str)
	{
		GUIUtility.systemCopyBuffer = str;
	}

	public string GetText()
	{
		return GUIUtility.systemCopyBuffer;
	}
}
