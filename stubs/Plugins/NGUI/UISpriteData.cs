// Stand-in for the NGUI UI library (the project's modified copy): UISpriteData, one sprite's
// name and pixel rectangle in its atlas.
[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;
}
