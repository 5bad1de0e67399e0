/*
 * Draws a map reveal effect into a 512x512 RenderTexture through its own orthographic camera,
 * which sees only the MapReveal layer. paint supplies a new instance plus a 1.7x-scaled copy that
 * shares its texture. Each renderReveal call fades the pair in, submits it to MapRegions along
 * with every finished pair, and once progress reaches the reveal time moves it to the finished
 * list and schedules the camera off. gameUpdate stores each frame's timestep for renderReveal and
 * turns the camera off when the scheduled frame arrives.
 */
using System;
using UnityEngine;
using ELROREL;
using Camera = UnityEngine.Camera;


// Tool for applying discover effect to the screen ...
public class RevealRenderer : RGSingleton
{
    public Camera unityCamera;

    public static int s_refCount;

    private FrameBuffer m_revealBuffer;
    private FrameBuffer m_workingBuffer;

    /// <summary>
    /// Pairs whose reveal has completed; they are resubmitted while the camera renders and disposed
    /// together with the renderer.
    /// </summary>
    private ListHelper<RenderableInstance> fullyDisplayedSplodges = new ListHelper<RenderableInstance>();

    private RenderableInstance m_splodge;
    private RenderableInstance m_splodgeX2;

    private float m_revealProgress;
    private float m_revealTime;
    private double m_timeStep;

    /// <summary>
    /// -1 means no disable is pending. Any other value is the frame number at or after which
    /// gameUpdate turns the camera off.
    /// </summary>
    private int disableCameraNextFrame = -1;

    private bool workingTextureValid;


    public RevealRenderer()
        : base(eRGSingletonType.RGSingleton_Default)
    {
        m_splodge = null;
        m_splodgeX2 = null;

        m_revealProgress = 0;
        m_revealTime = 1;
        m_timeStep = 0;

        m_revealBuffer = FrameBuffer.eFrameInvalid;
        m_workingBuffer = FrameBuffer.eFrameInvalid;

        unityCamera = new GameObject().AddComponent<Camera>();
        // orthographicSize 16 with aspect 1 gives a view of 32 by 32 world units. The 180-degree Y
        // turn at (0,0,1) points the camera down negative Z, and the transparent clear colour
        // leaves unpainted texels at alpha 0.
        unityCamera.targetTexture = new RenderTexture(512, 512, 1);
        unityCamera.clearFlags = CameraClearFlags.Color;
        unityCamera.backgroundColor = new Color(0, 0, 0, 0);
        unityCamera.orthographic = true;
        unityCamera.aspect = 1;
        unityCamera.orthographicSize = 16;
        unityCamera.transform.position = Vector3.forward;
        unityCamera.transform.rotation = Quaternion.Euler(0, 180, 0);
        unityCamera.name = "MapRevealCamera";
        // Culls everything except MapReveal, the layer renderReveal puts the splodge objects on.
        unityCamera.cullingMask = 1 << LayerMask.NameToLayer("MapReveal");
        unityCamera.gameObject.AddComponent<CameraFlip>();

        unityCamera.depth = -100;
    }

    //
    // STATIC Singleton Methods.
    //

    // m_singleton ...

    private static RevealRenderer s_singleton = null;

    public static RevealRenderer initialise()
    {
        if (s_singleton == null)
        {
            s_singleton = new RevealRenderer();
        }

        s_singleton.addReference();

        return s_singleton;
    }

    /// <summary>
    /// Does nothing when no instance exists. Otherwise it disposes when the count reaches 0 or
    /// forced is nonzero.
    /// </summary>
    public static new void destroy(int forced = 0)
    {
        if (s_singleton != null)
        {
            s_singleton.removeReference();

            if (s_singleton.getReferenceCount() == 0 || forced != 0)
            {
                if (s_singleton != null)
                    s_singleton.Dispose();
                s_singleton = null;
            }
        }
    }

    public static RevealRenderer it()
    {
        return s_singleton;
    }

    public static bool isActive()
    {
        return s_singleton != null;
    }

    // Instanced Reference Counting ...

    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }

    public void addReference()
    {
        s_refCount++;
    }

    public int getReferenceCount()
    {
        return s_refCount;
    }

    public void initialiseFrameBuffers(FrameBuffer revealBuffer, FrameBuffer workingBuffer)
    {
        m_revealBuffer = revealBuffer;
        m_workingBuffer = workingBuffer;
    }

    /// <summary>
    /// Takes ownership of instance. Any in-progress pair is disposed and replaced, so a pair
    /// interrupted before finishing never joins the finished list. time 0 shows the new pair at
    /// full alpha.
    /// </summary>
    public void paint(RenderableInstance instance, RenderableInstance instanceHighlight, float time = 0.0f)
    {
        if (m_splodge != null)
        {
            m_splodge.Dispose();
        }
		m_splodge = instance;
		m_splodge.setTint(new Vector4(0,1,0,1));
		m_splodge.setTransform(VectorMathHelpers.Matrix4x4Multiply(instance.getTransform(), VectorMathHelpers.Matrix4x4MakeScale(1, 1, 1)));
		

        if (m_splodgeX2 != null)
        {
            m_splodgeX2.Dispose();
        }
		m_splodgeX2 = new RenderableInstance(MaterialType.eMaterialMapPaint);
		// The copy combines the original's transform with a 1.7 scale in x and y, and reuses its
		// texture slot 0.
		m_splodgeX2.setTransform(VectorMathHelpers.Matrix4x4Multiply(instance.getTransform(), VectorMathHelpers.Matrix4x4MakeScale(1.7f, 1.7f, 1)));
		m_splodgeX2.setTint(new Vector4(0,0,1,1));
		m_splodgeX2.setTexture(m_splodge.getTexture(0), 0);

        m_revealProgress = 0.0f;
        m_revealTime = time;
    }

    public void renderReveal()
    {
        RenderableLayer layer = RenderableManager.it().getLayer("MapRegions");

        if (m_splodge == null)
        {
            // With nothing in progress, finished splodges are redrawn only when the RenderTexture
            // reports it is not created; the camera is then scheduled off again.
            if (fullyDisplayedSplodges.Count > 0 && unityCamera.targetTexture.IsCreated() == false)
            {
                unityCamera.enabled = true;

                foreach (var splodge in fullyDisplayedSplodges)
                {
                    splodge.submit(layer);
                }

                disableCameraNextFrame = Time.frameCount + 1;
            }

            return;
        }

        unityCamera.enabled = true;

        // Alpha is twice the progress fraction, so it reaches 1 at half the reveal time. With time
        // 1 and steps of 0.4, alpha goes 0, 0.8, 1.6, 2.0. When m_revealTime is 0 the quotient is
        // ignored and alpha is 1.
        float revealValue = (m_revealProgress / m_revealTime) * 2;

        if (m_revealTime == 0)
        {
            m_splodge.setAlpha(1);
            m_splodgeX2.setAlpha(1);
        }
        else
        {
            m_splodge.setAlpha(revealValue);
            m_splodgeX2.setAlpha(revealValue);
        }

        m_splodge.submit(layer);
        m_splodgeX2.submit(layer);

        m_splodge.unityGameObject.layer = LayerMask.NameToLayer("MapReveal");
        m_splodge.unityGameObject.name = "Splodge";
        m_splodgeX2.unityGameObject.layer = LayerMask.NameToLayer("MapReveal");
        m_splodgeX2.unityGameObject.name = "SplodgeX2";

        foreach (var splodge in fullyDisplayedSplodges)
        {
            splodge.submit(layer);
        }

        // This check runs before progress advances, so a pair still draws on the call where
        // progress first equals the time, then moves to the finished list. With time 1 and step
        // 0.4 that is the fourth call, since clamping below lands progress exactly on 1.
        if (m_revealProgress >= m_revealTime)
        {
            fullyDisplayedSplodges.Add(m_splodge);
            fullyDisplayedSplodges.Add(m_splodgeX2);

            m_splodge = null;
            m_splodgeX2 = null;

            disableCameraNextFrame = Time.frameCount + 1;
        }

        m_revealProgress += (float)m_timeStep;
        if (m_revealProgress > m_revealTime)
        {
            m_revealProgress = m_revealTime;
        }
    }

    public override void gameUpdate(float timeStep)
    {
        m_timeStep = timeStep;

        // Using >= rather than == still turns the camera off if gameUpdate missed the scheduled
        // frame.
        if (disableCameraNextFrame != -1 && Time.frameCount >= disableCameraNextFrame)
        {
            disableCameraNextFrame = -1;

            unityCamera.enabled = false;
            workingTextureValid = true;
        }
    }

    public override void Dispose()
    {
        if (m_splodge != null)
        {
            m_splodge.Dispose();
        }

        if (m_splodgeX2 != null)
        {
            m_splodgeX2.Dispose();
        }

        foreach (var splodge in fullyDisplayedSplodges)
        {
            splodge.Dispose();
        }

        fullyDisplayedSplodges.Clear();

        UnityEngine.Object.Destroy(unityCamera.gameObject);
        unityCamera = null;

        base.Dispose();

    }
}
