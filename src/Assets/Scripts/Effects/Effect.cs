using System;
using System.Collections.Generic;
using UnityEngine;
using ExtensionMethods;

// one effect of an effect sheet: a sprite of size_x by size_y that plays its frames (uv rectangles on the sheet's texture)
public class Effect
{
	protected string m_name;
	protected EffectSheet m_sheet;
	protected int m_vertexCount;
	protected Vector2 m_size;
	protected Vector4 m_colour;
	protected float m_frameRate;
	protected bool m_loops;
	protected List<Vector4> m_frames = new List<Vector4>();

	public Effect(string name, EffectSheet sheet, NSDictionary dict)
	{
		m_name = name;
		m_sheet = sheet;
		m_vertexCount = 4;
		m_size = new Vector2(1.0f, 1.0f);
		m_colour = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		m_frameRate = 0.0f;
		m_loops = true;

		if (dict == null)
		{
			return;
		}

		if (dict.ContainsKey("vertex_count"))
		{
			m_vertexCount = dict.objectForKey("vertex_count").intValue();
		}
		if (dict.ContainsKey("size_x"))
		{
			m_size.x = dict.objectForKey("size_x").floatValue();
		}
		if (dict.ContainsKey("size_y"))
		{
			m_size.y = dict.objectForKey("size_y").floatValue();
		}
		if (dict.ContainsKey("colour"))
		{
			m_colour = parseVector4((string)dict.objectForKey("colour"), m_colour);
		}
		if (dict.ContainsKey("frame_rate"))
		{
			m_frameRate = dict.objectForKey("frame_rate").floatValue();
		}
		if (dict.ContainsKey("loops"))
		{
			m_loops = dict.objectForKey("loops").boolValue();
		}
		if (dict.ContainsKey("frames"))
		{
			foreach (string frame in (NSArray)dict.objectForKey("frames"))
			{
				m_frames.Add(parseVector4(frame, new Vector4(0.0f, 0.0f, 1.0f, 1.0f)));
			}
		}
	}

	// "a b c d", separated by spaces or commas
	private static Vector4 parseVector4(string text, Vector4 fallback)
	{
		if (text == null)
		{
			return fallback;
		}

		string[] parts = text.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < 4)
		{
			return fallback;
		}

		return new Vector4(parts[0].floatValue(), parts[1].floatValue(), parts[2].floatValue(), parts[3].floatValue());
	}

	public string getName()
	{
		return m_name;
	}

	public EffectSheet getSheet()
	{
		return m_sheet;
	}

	public int getVertexCount()
	{
		return m_vertexCount;
	}

	public Vector2 getSize()
	{
		return m_size;
	}

	public Vector4 getColour()
	{
		return m_colour;
	}

	public int getFrameCount()
	{
		return m_frames.Count;
	}

	// the uv rectangle (u0, v0, u1, v1) of a frame; the whole texture when the effect has no frames
	public Vector4 getUVAtFrame(int frame)
	{
		if (m_frames.Count == 0)
		{
			return new Vector4(0.0f, 0.0f, 1.0f, 1.0f);
		}

		return m_frames[Math.Min(Math.Max(frame, 0), m_frames.Count - 1)];
	}

	public int getFrameAtTime(float time)
	{
		if (m_frames.Count <= 1 || m_frameRate <= 0.0f)
		{
			return 0;
		}

		int frame = (int)(time * m_frameRate);
		return m_loops ? frame % m_frames.Count : Math.Min(frame, m_frames.Count - 1);
	}

	// a looping effect never finishes; the others finish after their last frame
	public bool isFinishedAtTime(float time)
	{
		if (m_loops || m_frameRate <= 0.0f)
		{
			return false;
		}

		return time * m_frameRate >= m_frames.Count;
	}
}
