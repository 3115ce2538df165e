using System.Collections.Generic;

// The images packed into one texture, as an animation file lists them.
public class PackedImage
{
	readonly List<SubImage> m_images;

	public PackedImage(List<SubImage> images)
	{
		m_images = images;
	}

	// -1 when there is no image of that name.
	public int GetIndexForImageName(string name)
	{
		return m_images.FindIndex(image => image.name == name);
	}

	public SubImage GetSubImage(int index)
	{
		return m_images[index];
	}
}
