/// <summary>
/// Three strings for one event; the label may be left out and is then null.
/// </summary>
public class GAEvent
{
	public string category;
	public string action;
	public string label;

	public GAEvent(string category, string action, string label = null)
	{
		this.category = category;
		this.action = action;
		this.label = label;
	}
}
