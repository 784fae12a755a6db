/// <summary>
/// Minimal text holder contract: set a string and read it back.
/// </summary>
internal interface IBoard
{
	void SetText(string str);
	string GetText();
}
