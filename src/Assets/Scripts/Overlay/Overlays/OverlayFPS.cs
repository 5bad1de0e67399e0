/*
 * Shows the frame rate averaged over the last 60 frames, using a ring buffer of frame times and a
 * running total that gameUpdate updates once per call.
 */
using ELROREL;
using ExtensionMethods;

public class OverlayFPS : OverlayComponent
{
    private ELROREL.UILabel m_fpsCounter;
    private float m_totalTime;
    private int m_frameIndex;
    /// <summary>
    /// Frame times, oldest overwritten first. Unwritten slots hold zero, so during the first 60
    /// updates the total is short and the shown rate reads high.
    /// </summary>
    private float[] m_frameTimes = new float[60];

    public OverlayFPS()
    {
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        base.initWithViewofType(view, theType);
        for (int i = 0; i < 60; i++)
        {
            this.m_frameTimes[i] = 0f;
        }
        this.m_totalTime = 0f;
        this.m_frameIndex = 0;
        this.name = "FPS Counter";
        this.showAnimation = OverlayAnimation.eOverlayAnimationSlideFromTop;
        this.hideAnimation = OverlayAnimation.eOverlayAnimationSlideFromTop;
        this.showAnimationDuration = 6.2f;
        this.hideAnimationDuration = 6.2f;
        this.targetTransform = new UnityEngine.Vector2(this.m_coreView.bounds.size.height - this.view.bounds.size.width, 0f);
        return this;
    }

    public override void dealloc()
    {
        this.m_fpsCounter.release();
        this.m_fpsCounter = null;
        base.dealloc();
    }

    public override void gameUpdate(float timeStep)
    {
        // Subtract the time leaving the window and add the new one instead of re-summing all 60.
        // For example, 60 frames of 0.02 s give a total of 1.2 and a display of 60 / 1.2 = 50.
        this.m_totalTime -= this.m_frameTimes[this.m_frameIndex];
        this.m_frameTimes[this.m_frameIndex] = timeStep;
        this.m_totalTime += this.m_frameTimes[this.m_frameIndex];
        this.m_frameIndex = (this.m_frameIndex + 1) % 60;
        this.m_fpsCounter.text = NSString.stringWithFormat("%.0f", new object[] { 60f / this.m_totalTime });
    }
}
