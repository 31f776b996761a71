/// <summary>
/// A plain pair of public floats, width and height, both zero until set.
/// </summary>
public class kSize
{
	public float width;
	public float height;
}
