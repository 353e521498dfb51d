/// <summary>
/// Plain holder for a liked item's id, name and category strings.
/// </summary>
public class FBLikeInfo  {
	public string id;
	public string name;
	public string category;
}
