public class UniClipboard
{
    static IBoard _board = null;

    static IBoard board
    {
        get
        {
			if (_board == null)
			{
#if UNITY_EDITOR
				_board = new EditorBoard();
#elif UNITY_IOS
				_board = new IOSBoard();
#elif UNITY_ANDROID
	            _board = new AndroidBoard();
#endif
			}
            return _board;
        }
    }

    public static void SetText(string str)
    {
        board.SetText(str);
    }

    public static string GetText()
    {
        return board.GetText();
    }
}
