// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	// Keeps the shader, textures, colours and values set on it.
	public class Material : Object
	{
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_textures[propertyName] = texture;
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color color)
		{
			m_colors[propertyName] = color;
		}

		public float GetFloat(string propertyName)
		{
			float f;
			return m_floats.TryGetValue(propertyName, out f) ? f : 0.0f;
		}

		public void SetFloat(string propertyName, float value)
		{
			m_floats[propertyName] = value;
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			m_vectors[propertyName] = vector;
		}

		public bool HasProperty(string propertyName)
		{
			// True only for names already set on this material. Unity asks the shader instead, so
			// here a property the shader declares but nothing has set gives false.
			return m_textures.ContainsKey(propertyName) || m_colors.ContainsKey(propertyName) || m_floats.ContainsKey(propertyName) || m_vectors.ContainsKey(propertyName);
		}
	}
}
