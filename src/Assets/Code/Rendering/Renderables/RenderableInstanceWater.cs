/*
 * Creates a water surface as a unit quad on a new game object with its own copy of the water
 * material, and keeps the reflection, wave, flow and fluidity values. updateAnimation advances a
 * flow time and a normal-map frame counter that getFlowTime and getNormalMapFrameCount expose.
 */
using UnityEngine;

public class RenderableInstanceWater : RenderableInstance
{
	private float m_reflectionHeight;
	private float m_waveStrength;
	private float m_flowSpeed;
	private float m_fluidity;

	private float m_flowTime;
	private float m_normalMapFrame;

    private MeshStream m_meshStream;

	public RenderableInstanceWater(float waveX, float waveY) : base(MaterialType.eMaterialWater)
	{
		m_flowTime = 0.0f;
		m_fluidity = 0.5f;
		m_waveStrength = 0.075f;
		m_reflectionHeight = 3.0f;
		m_flowSpeed = 0.0015f;
		m_normalMapFrame = 0.0f;

        // Two triangles cover a 1x1 square centred on the origin in the XY plane. The UVs span 0
        // to waveX across and 0 to waveY, with V at waveY on the lower edge.
        Vector3[] dataVertices = new Vector3[] {
            new Vector3( -0.5f, -0.5f, 0f), new Vector3( 0.5f, -0.5f, 0f), new Vector3( -0.5f, 0.5f, 0f),
            new Vector3( 0.5f, -0.5f, 0f), new Vector3( 0.5f, 0.5f, 0f), new Vector3( -0.5f, 0.5f, 0f)
        };
        Vector2[] dataUv = new Vector2[] {
            new Vector2( 0, waveY), new Vector2( waveX, waveY), new Vector2( 0, 0),
            new Vector2( waveX, waveY), new Vector2( waveX, 0), new Vector2( 0, 0)
        };
        int[] dataTriangles = new int[] {
            0, 1, 2,
            3, 4, 5
        };

        Mesh unityMesh = new Mesh();

        unityMesh.vertices = dataVertices;
        unityMesh.uv = dataUv;
        unityMesh.triangles = dataTriangles;

        MeshFilter mf = new GameObject().AddComponent<MeshFilter>();
        mf.name = "Water";
        mf.mesh = unityMesh;

        MeshRenderer mr = mf.gameObject.AddComponent<MeshRenderer>();
        // Take instance of shared material so we don't influence the other water objects in the scene
        mr.material = (Material)Object.Instantiate(m_material.unityMaterial);
        unityGameObject = mf.gameObject;
        unityGameObject.transform.localPosition = m_transform.GetColumn(3);
        unityGameObject.transform.localRotation = MathsUtils.QuaternionFromMatrix(m_transform);
    }

    public override void Dispose()
    {
        if (m_meshStream != null)
        {
            m_meshStream.Dispose();
        }

        base.Dispose();
    }

	public void setReflectionHeight(float height)
	{
		m_reflectionHeight = height;
	}

	public float getReflectionHeight()
	{
		 return m_reflectionHeight;
	}

	public void setWaveStrength(float wave)
	{
		m_waveStrength = wave;
	}

	public float getWaveStrength()
	{
		return m_waveStrength;
	}

	public void setFlowSpeed(float flow)
	{
		m_flowSpeed = flow;
	}
	
	public float getFlowSpeed()
	{
		return m_flowSpeed;
	}

	public void setFluidity(float fluidity)
	{
		m_fluidity = fluidity;
	}	

	public float getFluidity()
	{
		return m_fluidity;
	}

	public float getFlowTime()
	{
		return m_flowTime;
	}

	/// <summary>
	/// Truncates the fractional counter, so a counter of 12.7 reports frame 12.
	/// </summary>
	public int getNormalMapFrameCount()
	{
		return (int)m_normalMapFrame;
	}

    public MeshStream getMeshStream()
    {
        return m_meshStream;
    }

    /// <summary>
    /// Flow time grows by timeDelta * flowSpeed and the frame counter by timeDelta * fluidity,
    /// wrapping at 32. Example: with fluidity 0.5, a frame of 31.9 and a timeDelta of 0.4 gives
    /// 32.1, which wraps to 0.1.
    /// </summary>
    public void updateAnimation(float timeDelta)
    {
        m_flowTime += timeDelta * m_flowSpeed;
        m_normalMapFrame += timeDelta * m_fluidity;

        if (m_normalMapFrame >= 32.0f)
        {
            m_normalMapFrame -= 32.0f;
        }
    }
}
