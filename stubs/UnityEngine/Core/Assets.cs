// Stand-in for the Unity engine's plain assets (not the real engine): text, sprites, textures, materials, shaders and audio clips hold names and values only; there are no pixels or samples.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string m_Text;

		public TextAsset(string text)
		{
			m_Text = text;
		}

		public string text { get { return m_Text; } }

		public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }

		public override string ToString() { return m_Text; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> loaded = new Dictionary<string, Shader>();

		/// Every shader name is known here: the same name gives the same shader.
		public static Shader Find(string name)
		{
			Shader s;
			if (!loaded.TryGetValue(name, out s)) {
				s = new Shader { name = name };
				loaded[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
		}

		internal override void OnCloned()
		{
			floats = new Dictionary<string, float>(floats);
			colors = new Dictionary<string, Color>(colors);
		}

		/// The main color (_Color); white until set, as the standard shaders start.
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string name, Color value) { colors[name] = value; }

		public Color GetColor(string name)
		{
			Color c;
			return colors.TryGetValue(name, out c) ? c : Color.white;
		}

		public void SetFloat(string name, float value) { floats[name] = value; }

		public float GetFloat(string name)
		{
			float v;
			return floats.TryGetValue(name, out v) ? v : 0f;
		}
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}
}
