// Stand-in for the Unity 4 engine: assets (meshes, text, textures, sounds) and Resources,
// which reads Resources/<path>.txt beside the program.
using System.IO;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];

		public void MarkDynamic()
		{
		}

		internal Mesh Copy()
		{
			return new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), colors = (Color[])colors.Clone() };
		}
	}

	public sealed class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public sealed class Texture2D : Object
	{
	}

	public sealed class AudioClip : Object
	{
	}

	public class GUIStyle
	{
	}

	public static class Resources
	{
		/// <summary>
		/// Gives only TextAssets, where Unity loads any asset type.
		/// </summary>
		public static Object Load(string path)
		{
			string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".txt");
			if (!File.Exists(file))
			{
				return null;
			}
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}

		/// <summary>
		/// Frees nothing here, unlike Unity.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}
	}
}
