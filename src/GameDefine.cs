/// <summary>
/// An OS enum with one value, and a three-string info struct.
/// </summary>
public class GameDefine
{
	public enum ETYPE_OS { ANDROID }

	public struct iGameMoreInfo
	{
		public string AppID;
		public string ImageURL;
		public string Title;
	}
}
