using UnityEngine;
using System.Collections.Generic;

// Plays a frame animation read from a text resource, 100 pixels a unit:
//   image <name> <w> <h>                        an image of the packed image, in pixels
//   frame <name> <x> <y> [<name> <x> <y> ...]   a frame: the images drawn, at pixel offsets
// Each part of a frame is a child mesh object named "<i>: <image name>".
public class AnimationManager : MonoBehaviour
{
	const float FRAME_RATE = 30.0f;

	public Object resourceFile;
	public bool mirrorX;
	public float vertexScale = 1;

	PackedImage m_packedImage;
	List<string[]> m_frames = new List<string[]>();
	List<GameObject> m_parts = new List<GameObject>();
	int m_frame;
	float m_frameTime;
	float m_scale = 1;
	bool m_paused;

	public bool isPaused { get { return m_paused; } }

	void Awake()
	{
		Load();
	}

	void Update()
	{
		// Nothing to play with one frame or none.
		if (m_paused || m_frames.Count < 2)
		{
			return;
		}
		// Time is kept in frames; 0.999 lets a value just under 1 from float rounding still step.
		// At 60 fps each update adds 0.5, so the frame steps every other update; a 0.1 s update
		// steps 3 frames.
		for (m_frameTime += Time.deltaTime * FRAME_RATE; m_frameTime > 0.999f; --m_frameTime)
		{
			SetFrame((m_frame + 1) % m_frames.Count);
		}
	}

	void Load()
	{
		// Anything that is not a TextAsset leaves the current frames as they are.
		TextAsset file = resourceFile as TextAsset;
		if (file == null)
		{
			return;
		}
		List<SubImage> images = new List<SubImage>();
		m_frames.Clear();
		foreach (string line in file.text.Split('\n'))
		{
			// Trim drops a '\r' of a CRLF file; lines starting with any other word, blank ones
			// too, are skipped.
			string[] words = line.Trim().Split(' ');
			if (words[0] == "image")
			{
				images.Add(new SubImage { name = words[1], w = int.Parse(words[2]), h = int.Parse(words[3]) });
			}
			else if (words[0] == "frame")
			{
				m_frames.Add(words);
			}
		}
		m_packedImage = new PackedImage(images);
		m_frame = 0;
		UpdateFrame();
	}

	// Lays out the current frame's parts (mirrored when mirrorX).
	public void UpdateFrame()
	{
		if (m_frames.Count == 0)
		{
			return;
		}
		string[] frame = m_frames[m_frame];
		// Three words a part after "frame": "frame a 0 0 b 10 -5" has 7 words, so 2 parts.
		int parts = (frame.Length - 1) / 3;
		for (int i = 0; i < parts; ++i)
		{
			// Parts are made only when a frame needs more than there are; they are reused, never
			// destroyed.
			if (i == m_parts.Count)
			{
				GameObject newPart = new GameObject("part");
				newPart.AddComponent<MeshFilter>().mesh = new Mesh();
				newPart.AddComponent<MeshRenderer>();
				newPart.transform.parent = transform;
				newPart.transform.localScale = Vector3.one;
				m_parts.Add(newPart);
			}
			GameObject part = m_parts[i];
			SubImage image = m_packedImage.GetSubImage(m_packedImage.GetIndexForImageName(frame[1 + 3 * i]));
			// Pixels to units: an offset of 50 is 0.5.
			float x = int.Parse(frame[2 + 3 * i]) / 100.0f;
			float y = int.Parse(frame[3 + 3 * i]) / 100.0f;
			// Half the size: /200 is /100 then halved, so a 64-pixel image spans ±0.32 at scale 1.
			float w = image.w / 200.0f * m_scale * vertexScale;
			float h = image.h / 200.0f * m_scale * vertexScale;
			part.name = i + ": " + image.name;
			// Each later part sits a little nearer the camera, so it is drawn over the earlier
			// ones.
			part.transform.localPosition = new Vector3(mirrorX ? -x : x, y, -0.001f * i);
			part.GetComponent<MeshFilter>().mesh.vertices = new Vector3[] { new Vector3(-w, -h, 0), new Vector3(w, -h, 0), new Vector3(w, h, 0), new Vector3(-w, h, 0) };
			part.SetActive(true);
		}
		// Parts beyond this frame's count are hidden.
		for (int i = parts; i < m_parts.Count; ++i)
		{
			m_parts[i].SetActive(false);
		}
	}

	// The current frame's part objects; null before an animation is loaded.
	public GameObject[] GetMeshes()
	{
		if (m_frames.Count == 0)
		{
			return null;
		}
		// As many parts as the current frame uses; the hidden extras are left out.
		return m_parts.GetRange(0, (m_frames[m_frame].Length - 1) / 3).ToArray();
	}

	public void GetMeshFilters(ref MeshFilter[] filters)
	{
		GameObject[] meshes = GetMeshes();
		filters = meshes == null ? new MeshFilter[0] : System.Array.ConvertAll(meshes, m => m.GetComponent<MeshFilter>());
	}

	public PackedImage GetPackedImageInstance()
	{
		return m_packedImage;
	}

	public void Play()
	{
		m_paused = false;
	}

	public void Stop()
	{
		m_paused = true;
		SetFrame(0);
	}

	// -1 is the last frame; others are clamped to the animation.
	public void SetFrame(int frame)
	{
		// Anything past either end, -1 included, goes to the last frame; with no frames it becomes
		// -1 and nothing changes.
		if (frame < 0 || frame >= m_frames.Count)
		{
			frame = m_frames.Count - 1;
		}
		// The same frame is not laid out again.
		if (frame >= 0 && frame != m_frame)
		{
			m_frame = frame;
			UpdateFrame();
		}
	}

	public void FreezeAtFrame(int frame)
	{
		SetFrame(frame);
		m_paused = true;
	}

	// Loads Resources/<name> and plays it from the first frame.
	public void SwitchAnimation(string name)
	{
		resourceFile = Resources.Load(name);
		Load();
		Play();
	}

	// Restarts the current animation.
	public void Jolt()
	{
		// Set directly, because SetFrame skips a frame that is already current.
		m_frame = 0;
		m_frameTime = 0;
		UpdateFrame();
		Play();
	}

	// useTransform: the object's scale; otherwise the parts' vertices (times vertexScale).
	public void SetScale(float scale, bool useTransform)
	{
		if (useTransform)
		{
			transform.localScale = new Vector3(scale, scale, scale);
		}
		else
		{
			m_scale = scale;
			UpdateFrame();
		}
	}

	public void SetAlpha(float alpha)
	{
		UI.ChildrenSetVertexAlpha(transform, alpha);
	}
}
