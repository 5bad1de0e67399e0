// Stand-in for the EasyMovieTexture video player (MediaPlayerCtrl): plays nothing and reports the end at once.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE
	{
		NOT_READY,
		READY,
		END,
		PLAYING,
		PAUSED,
		STOPPED,
		ERROR,
	}

	public string m_strFileName;
	public bool m_bAutoPlay = true;
	public bool m_bLoop = false;

	private MEDIAPLAYER_STATE m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;

	public void Load(string strFileName)
	{
		m_strFileName = strFileName;
		m_CurrentState = MEDIAPLAYER_STATE.READY;
	}

	// There is no video to decode: the film is over as soon as it starts, looping or not.
	public void Play()
	{
		m_CurrentState = MEDIAPLAYER_STATE.END;
	}

	public void Stop()
	{
		m_CurrentState = MEDIAPLAYER_STATE.STOPPED;
	}

	public MEDIAPLAYER_STATE GetCurrentState()
	{
		return m_CurrentState;
	}

	// No frame is ever decoded, so there is no texture to show.
	public Texture2D GetVideoTexture()
	{
		return null;
	}
}
