// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	UIRoot mRoot;

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public UIRoot root
	{
		get
		{
			if (mRoot == null) mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
			return mRoot;
		}
	}

	public abstract float alpha { get; set; }

	// Anchors are not kept, so there is nothing to move.
	public void UpdateAnchors() { }

	public virtual void ParentHasChanged()
	{
		mRoot = null;
	}
}
