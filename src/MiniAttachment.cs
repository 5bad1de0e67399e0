/*
 * Binds one renderable to a named skeleton node of a model's root mesh and to the layer it is
 * drawn on. The mesh constructor applies the same light direction and specular settings Mini gives
 * its own pieces and marks the attachment as a mesh; the plain constructor does neither. The
 * lighting setters cast to RenderableInstanceMesh, so they only suit mesh attachments. The
 * attachment owns its renderable: Dispose disposes it and drops the reference.
 */
using UnityEngine;
using ExtensionMethods;

public class MiniAttachment
{
	public MiniAttachment(string nodeName, MeshNode meshNode, RenderableInstanceMesh renderableInstance, RenderableLayer layer)
	{
		m_renderableInstance = renderableInstance;
		m_renderableLayer = layer;
		m_attachmentNode = nodeName;
		m_meshNode = meshNode;
		m_isMesh = true;
		renderableInstance.setLightDirection(s_specDir);
		renderableInstance.setSpecularStrength(3.0f);
		renderableInstance.setSpecularPower(8.0f);
	}

	public MiniAttachment(string nodeName, MeshNode meshNode, RenderableInstance renderableInstance, RenderableLayer layer)
	{
		m_renderableInstance = renderableInstance;
		m_renderableLayer = layer;
		m_attachmentNode = nodeName;
		m_meshNode = meshNode;
		m_isMesh = false;
	}

	/// <summary>
	/// After this the renderable is null, so the attachment must already be out of any list that
	/// draws or tints it. destroyMeshAtNode removes it first.
	/// </summary>
	virtual public void Dispose()
	{
		m_attachmentNode.release();
		m_renderableInstance.Dispose();
		m_renderableInstance = null;
	}

	public MeshNode getMeshNode()
	{
		return m_meshNode;
	}
	public string getAttachmentNode()
	{
		return m_attachmentNode;
	}
	public RenderableInstance getRenderableInstance()
	{
		return m_renderableInstance;
	}
	public RenderableLayer getRenderableLayer()
	{
		return m_renderableLayer;
	}

	public bool isMesh()
	{
		return m_isMesh;
	}

	/// <summary>
	/// isMesh shows which constructor was used. With the plain one, these casts only succeed if the
	/// instance is a mesh anyway.
	/// </summary>
	public void setLightDirection(Vector3 lightDir)
	{
		((RenderableInstanceMesh)m_renderableInstance).setLightDirection(lightDir);
	}

	public void setSpecularPower(float power)
	{
		((RenderableInstanceMesh)m_renderableInstance).setSpecularPower(power);
	}
	public void setSpecularStrength(float strength)
	{
		((RenderableInstanceMesh)m_renderableInstance).setSpecularStrength(strength);
	}
	public void setDynamicLightPosition(Vector4 lightPosition)
	{
		((RenderableInstanceMesh)m_renderableInstance).setDynamicLightPosition(lightPosition);
	}
	public void setDynamicLightStrength(float strength)
	{
		((RenderableInstanceMesh)m_renderableInstance).setDynamicLightStrength(strength);
	}
	public void setDynamicLightColour(Vector4 colour)
	{
		((RenderableInstanceMesh)m_renderableInstance).setDynamicLightColour(colour);
	}
	public void setDrawInMode(RenderingMode mode, bool on)
	{
		m_renderableInstance.setDrawInMode(mode, on);
	}

	public void setTint(Vector4 tint)
	{
		m_renderableInstance.setTint(tint);
	}

	public void draw()
	{
		// Skips drawing until an attachment transform has been bound. For plain renderables, that
		// happens on the model's next update.
		if (m_renderableInstance.getAttachmentTransform() == null)
		{
			// something happened so transform was null >[ first run, perhaps?
			return;
		}
		
		m_renderableInstance.submit(m_renderableLayer, -1, 0);
	}
	
	public RenderableInstance m_renderableInstance;

	private RenderableLayer m_renderableLayer;
	private string m_attachmentNode;
	private MeshNode m_meshNode;
	private Vector3 s_specDir = new Vector3(0, 0, -1);
	private bool m_isMesh;
}
