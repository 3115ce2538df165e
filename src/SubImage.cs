// One image packed in a PackedImage, in pixels.
public class SubImage
{
	public string name;
	public float w;
	public float h;
}
