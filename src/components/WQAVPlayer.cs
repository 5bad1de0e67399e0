/*
 * Plays a named movie in one of two ways. Names ending in "intro", in any case, play full screen
 * through Handheld.PlayFullScreenMovie. All other names are loaded into the MediaPlayerCtrl on the
 * scene object named AndroidMovieTexture, and update shows them on this view's UITexture once
 * playback runs. setupPlayerWithFilename must be called before play or stop, since both read
 * movieName.
 */
using System;

using UnityEngine;



public class WQAVPlayer : UIView
{
	private String movieName;
	public bool isLooping;
	
	public WQAVPlayerListener listener;
	
	public virtual void play()
	{
		if( movieName.ToLower().EndsWith("intro")) {
			// The file is FullscreenVideos/<name>_cropped.mp4, so "Intro" plays
			// FullscreenVideos/Intro_cropped.mp4.
			Handheld.PlayFullScreenMovie("FullscreenVideos/"+movieName+"_cropped.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		} else {
			MediaPlayerCtrl movieTex = GameObject.Find("AndroidMovieTexture").GetComponent<MediaPlayerCtrl>();
			movieTex.m_bLoop = this.isLooping;
			movieTex.m_bAutoPlay = true;
			movieTex.Play();
		}
	}
	
	public virtual void stop()
	{
		if( !movieName.ToLower().EndsWith("intro")) {
			MediaPlayerCtrl movieTex = GameObject.Find("AndroidMovieTexture").GetComponent<MediaPlayerCtrl>();
			movieTex.Stop();
		}
	}
	
	public virtual void setupPlayerWithFilename(String filename)
	{
		movieName = filename;
		if( !filename.ToLower().EndsWith("intro")) {
			MediaPlayerCtrl movieTex = GameObject.Find("AndroidMovieTexture").GetComponent<MediaPlayerCtrl>();
			// "Battle" would load Videos/Battle.mp4.
			String moviePath = "Videos/"+filename+".mp4";
			movieTex.Load(moviePath);
		}
	}

	public virtual void update(float timeDelta)
	{
		MediaPlayerCtrl movieTex = GameObject.Find("AndroidMovieTexture").GetComponent<MediaPlayerCtrl>();
		// The texture is assigned only once: on the first call where the player reports PLAYING
		// while the widget still has no texture.
		if(	unityWidget.GetComponent<UITexture>().mainTexture == null) {
			if( (movieTex.GetCurrentState()==MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)) {
				unityWidget.GetComponent<UITexture>().mainTexture = movieTex.GetVideoTexture();
			}
		}
	}

	void dealloc()
	{
		base.dealloc();
	}
	
	public override UIView initWithFrame(CGRect frame)
	{
		// The UITexture widget is built before the base initializer runs. UIStretch fills the UI
		// Camera view while keeping the ratio of a 1024x768 initial size.
		unityWidget = new GameObject().AddComponent<UITexture>();
		unityWidget.gameObject.layer = LayerMask.NameToLayer("UI");
		unityWidget.pivot = UIWidget.Pivot.TopLeft;
		unityWidget.name = "WQAVPlayer";
		UIStretch s = unityWidget.gameObject.AddComponent<UIStretch>();
		s.uiCamera = GameObject.Find("UI Camera").camera;
		s.style = UIStretch.Style.FillKeepingRatio;
		s.initialSize = new Vector2(1024.0f, 768.0f);

		base.initWithFrame(frame);
		if ( this != null )
		{
			listener = null;
			isLooping = false;
		}
		return this;
	}
	
	public override object initWithCoder(NSCoder aDecoder)
	{
		base.initWithCoder(aDecoder);
		if ( this != null )
		{
			listener = null;
			isLooping = false;
		}
		return this;
	}
}
