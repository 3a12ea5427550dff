/*
 * Contract for each platform clipboard backend: store and fetch plain text.
 */
using UnityEngine;

interface IBoard
{
	void SetText(string str);
	string GetText();
}
