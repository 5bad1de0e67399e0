// a 2D affine transform, as CGAffineTransform: the third row holds the translation
public struct Matrix3D
{
	public float m_11;
	public float m_12;
	public float m_21;
	public float m_22;
	public float m_31;
	public float m_32;

	public float tx
	{
		get { return m_31; }
		set { m_31 = value; }
	}

	public float ty
	{
		get { return m_32; }
		set { m_32 = value; }
	}
}
