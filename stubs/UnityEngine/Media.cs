// Engine stand-in: plain rendering, audio and the network. Renderers, materials, textures and text
// hold their values (nothing is drawn); an AudioSource "plays" a clip for its length on the simulated
// clock (no sound is output); WWW reads URLs from the web folder given by a setting.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBA = 4 }

	public class Texture2D : Texture
	{
		internal byte[] data;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}
		/// <summary>Keeps the bytes; false when there are none.</summary>
		public bool LoadImage(byte[] bytes)
		{
			data = bytes;
			return bytes != null && bytes.Length > 0;
		}
		public byte[] EncodeToPNG() { return data ?? new byte[0]; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Material() { }
		public Material(Material source)
		{
			color = source.color;
			foreach (var pair in source.textures)
				textures[pair.Key] = pair.Value;
			name = source.name;
		}
		public void SetTexture(string property, Texture texture) { textures[property] = texture; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial = new Material();
		[NonSerialized] bool ownMaterial;
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					sharedMaterial = new Material(sharedMaterial);
					ownMaterial = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				ownMaterial = true;
			}
		}
		public Material[] sharedMaterials { get { return new[] { sharedMaterial }; } }
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIElement : Behaviour { }
	public class GUIText : GUIElement
	{
		public string text = "";
	}
	public class GUITexture : GUIElement { }

	public static class GUI
	{
		public static Color color = Color.white;
		/// <summary>Nothing is drawn.</summary>
		public static void Label(Rect position, string text) { }
	}

	public class AudioClip : Object
	{
		public float length;
		public bool isReadyToPlay { get { return true; } }
		/// <summary>A blank placeholder clip of the given length (the host makes them).</summary>
		public static AudioClip Blank(string name, float length) { return new AudioClip { name = name, length = length }; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		[NonSerialized] float endTime = float.NegativeInfinity, pausedLeft = -1f;

		public bool isPlaying
		{
			get
			{
				if (endTime == float.NegativeInfinity || !gameObject.activeInHierarchy)
					return false;
				return loop || Time.realtimeSinceStartup < endTime;
			}
		}

		public void Play()
		{
			if (clip == null)
				return;
			if (pausedLeft >= 0f)
			{
				endTime = Time.realtimeSinceStartup + pausedLeft;
				pausedLeft = -1f;
				return;
			}
			endTime = Time.realtimeSinceStartup + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
			pausedLeft = -1f;
			Engine.Played(this);
		}
		public void Stop()
		{
			endTime = float.NegativeInfinity;
			pausedLeft = -1f;
		}
		public void Pause()
		{
			if (!isPlaying)
				return;
			pausedLeft = endTime - Time.realtimeSinceStartup;
			endTime = float.NegativeInfinity;
		}
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}

	/// <summary>The network: a URL is read from the web folder (a setting: host/path under it); no folder or no file is an error.</summary>
	public class WWW
	{
		/// <summary>The web folder that stands in for the network; null means no network.</summary>
		public static string webFolder;

		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }

		public WWW(string url)
		{
			this.url = url;
			string path = LocalPath(url);
			if (path != null && File.Exists(path))
				bytes = File.ReadAllBytes(path);
			else
				error = webFolder == null ? "Could not resolve host: no network" : "404 Not Found: " + url;
		}

		static string LocalPath(string url)
		{
			if (url.StartsWith("file://"))
				return url.Substring(7);
			if (webFolder == null)
				return null;
			int scheme = url.IndexOf("://");
			string rest = scheme >= 0 ? url.Substring(scheme + 3) : url;
			int query = rest.IndexOf('?');
			if (query >= 0)
				rest = rest.Substring(0, query);
			return Path.Combine(webFolder, rest.Replace('/', Path.DirectorySeparatorChar));
		}

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		/// <summary>Releases the downloaded bytes.</summary>
		public void Dispose() { bytes = null; }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}
}
