/*
 * Loads up to eight AudioClip variants from Resources, either from the sample names listed in an
 * "mca" array file or, without one, from the asset's own name. getSoundClip returns one of them
 * chosen by RandomNumbers modulo the variant count.
 */
using System;
using UnityEngine;

public class SFXAsset : Asset
{
	private enum eMaxValues
	{
		eMaxSFXVariants	= 8
	}
	
	/// <summary>
	/// Holds at most eight variants, indexed by their position in the list file.
	/// </summary>
	private AudioClip[] unityClips = new AudioClip[(int)eMaxValues.eMaxSFXVariants];
    private int m_variantCount;

	public SFXAsset( AssetInit init)
		: base(init)
	{
        m_variantCount = 0;
        String sfxName = AssetManager.getFilePath(init.getFilename(), "mca");
        if (sfxName != null)
        {
            NSArray<object> sfxArray = NSArray<object>.arrayWithContentsOfFile(sfxName);
            m_variantCount = sfxArray.count();
            int i = 0;
            foreach (String soundName in sfxArray)
            {
                loadSample(soundName, i);
                i++;
            }
        }
        else
        {
            m_variantCount = 1;
            loadSample(init.getFilename(), 0);
        }
	}
	
	public override void Dispose()
	{
		// Can't remove the clip until removed from the audiosource
		base.Dispose();
	}

    public AudioClip getSoundClip()
    {
        // A variant whose sample file was not found leaves its slot null, so this can return null.
        int variation = RandomNumbers.NextNumber() % m_variantCount;
        return unityClips[variation];
    }

	private void loadSample(String sampleFilename, int variantIndex)
	{
        String filename = AssetManager.getFilePath(sampleFilename, "caf");
        if (filename == null)
        {
            return;
        }

        unityClips[variantIndex] = (AudioClip)Resources.Load(filename);
	}
}
