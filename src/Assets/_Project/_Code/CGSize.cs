/// <summary>
/// A width and height pair; Make does the same as the constructor.
/// </summary>
public struct CGSize
{
	public float width;
	public float height;

	public CGSize(float w, float h) { width = w; height = h; }

	public static CGSize Make(float w, float h) { return new CGSize(w, h); }
}
