/*
 * Keeps the state of music and sound effects without playing anything. initialise and destroy
 * share one instance counted by the static s_refCount. requestMusic and stopMusic only set fade
 * rates and a waiting track. Each systemUpdate moves the fade level, swaps in the waiting track
 * once the current one has faded out, then clears the per-channel record of sound effects.
 */
using UnityEngine;

// music and sound effects; nothing is heard, but the volumes, the music playing (with its fades) and the sounds asked for are kept
public class AudioManager : RGSingleton
{
	/// <summary>
	/// The count is static and shared by every instance; initialise adds one, destroy takes one off
	/// and disposes the instance at zero or when forced is non-zero.
	/// </summary>
	public static int s_refCount;

	private float m_sfxVolume;
	private float m_musicVolume;

	private string m_currentMusic;
	private float m_currentMusicVolume;
	/// <summary>
	/// m_musicFade is the current level, kept in 0..1; m_musicFadeRate is per second: negative
	/// fades out, positive fades in, zero holds.
	/// </summary>
	private float m_musicFade;
	private float m_musicFadeRate;

	private string m_requestedMusic;
	private float m_requestedMusicVolume;
	private float m_requestedFadeTime;

	/// <summary>
	/// Holds one slot for each channel, cleared at the end of every systemUpdate, so a
	/// non-interrupting sound is refused only within the same update.
	/// </summary>
	private string[] m_lastSFX = new string[(int)eAudioChannel.eAudioChannelLast];

	public AudioManager() : base(0)
	{
		// A disabled feature gives a volume of 0, which makes playSFX ignore every request.
		m_sfxVolume = GameSettings.it().getFeature(eFeature.eFeatureSFX) ? GameSettings.it().getVolume(eAudioType.eAudioTypeSFX) : 0.0f;
		m_musicVolume = GameSettings.it().getFeature(eFeature.eFeatureMusic) ? GameSettings.it().getVolume(eAudioType.eAudioTypeMusic) : 0.0f;
		m_currentMusic = null;
		m_currentMusicVolume = 0.0f;
		m_musicFade = 0.0f;
		m_musicFadeRate = 0.0f;
		m_requestedMusic = null;
	}

	private static AudioManager s_singleton = null;
	public static AudioManager initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new AudioManager();
		}
		s_singleton.addReference();
		return s_singleton;
	}

	public static void destroy(int forced = 0)
	{
		s_singleton.removeReference();
		if (s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			if (s_singleton != null)
			{
				s_singleton.Dispose();
			}
			s_singleton = null;
		}
	}

	public static AudioManager it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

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

	// volumes
	// the player's volumes are kept in the settings
	public void setSFXVolume(float volume)
	{
		m_sfxVolume = volume;
		GameSettings.it().setVolume(eAudioType.eAudioTypeSFX, volume);
	}

	public void setMusicVolume(float volume)
	{
		m_musicVolume = volume;
		GameSettings.it().setVolume(eAudioType.eAudioTypeMusic, volume);
	}

	// sound effects
	public void playSFX(string soundName, eAudioChannel channel, bool interrupt = true)
	{
		if (m_sfxVolume <= 0.0f || string.IsNullOrEmpty(soundName))
		{
			return;
		}
		// With interrupt false, a sound already asked for on this channel in this update wins.
		if (!interrupt && m_lastSFX[(int)channel] != null)
		{
			return;
		}
		m_lastSFX[(int)channel] = soundName;
	}

	public void playSFXAtPosition(string soundName, eAudioChannel channel, Vector3 position, bool interrupt = true)
	{
		playSFX(soundName, channel, interrupt);
	}

	// music: the playing track fades out, then the requested one fades in
	public void requestMusic(string musicName, float fadeTime, float volume)
	{
		if (musicName == m_currentMusic && m_requestedMusic == null)
		{
			m_currentMusicVolume = volume;
			// The same track is asked for while it fades out, so it turns back to fading in;
			// fadeTime 2 gives +0.5 per second, and fadeTime 0 gives 1000, full within one short
			// step.
			if (m_musicFadeRate < 0.0f) m_musicFadeRate = fadeTime > 0.0f ? 1.0f / fadeTime : 1000.0f;
			return;
		}
		m_requestedMusic = musicName;
		m_requestedMusicVolume = volume;
		m_requestedFadeTime = fadeTime;
		// When nothing is playing, fadeOutCurrentMusic zeroes the fade, so the next systemUpdate
		// starts the requested track at once.
		fadeOutCurrentMusic(fadeTime);
	}

	public void stopMusic(float fadeTime)
	{
		m_requestedMusic = null;
		fadeOutCurrentMusic(fadeTime);
	}

	private void fadeOutCurrentMusic(float fadeTime)
	{
		if (m_currentMusic == null)
		{
			m_musicFade = 0.0f;
			m_musicFadeRate = 0.0f;
			return;
		}
		// For example, fadeTime 0.5 gives -2 per second, taking a full level to 0 after 0.5
		// seconds.
		m_musicFadeRate = fadeTime > 0.0f ? -1.0f / fadeTime : -1000.0f;
	}

	// RGSingleton
	public override void systemUpdate(float timeStep)
	{
		m_musicFade = Mathf.Clamp01(m_musicFade + m_musicFadeRate * timeStep);

		if (m_musicFadeRate < 0.0f && m_musicFade <= 0.0f)
		{
			m_currentMusic = null;
			m_musicFadeRate = 0.0f;
		}

		// The waiting track starts only after the current one is gone, fading in from a level of
		// 0.
		if (m_currentMusic == null && m_requestedMusic != null)
		{
			m_currentMusic = m_requestedMusic;
			m_currentMusicVolume = m_requestedMusicVolume;
			m_musicFadeRate = m_requestedFadeTime > 0.0f ? 1.0f / m_requestedFadeTime : 1000.0f;
			m_requestedMusic = null;
		}

		// The fade-in stops at full level, so later updates hold it there.
		if (m_musicFadeRate > 0.0f && m_musicFade >= 1.0f)
		{
			m_musicFadeRate = 0.0f;
		}

		for (int a = 0; a < m_lastSFX.Length; a++)
		{
			m_lastSFX[a] = null;
		}
	}
}
