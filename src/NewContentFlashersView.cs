/*
 * Shows up to four new-content rows, each with an icon and a flashing highlight. initWithCoder
 * reads the NewContentFlashersIconID table into m_iconChoices, indexed by version and then content
 * type. It leaves out content when every matching expansion pack has been purchased. awakeFromNib
 * sorts the outlet arrays by tag and starts an endless alpha pulse. showNewContent, called later,
 * pools icons from versions installed within the last 28 days, hides rows that have no icons,
 * closes the gaps and picks a random icon for each remaining row.
 */
using UnityEngine;
using ELROREL;
using ExtensionMethods;

// New Content Flashers code
public class NewContentFlashersView : UIView 
{
	/// <summary>
	/// Indexed [version][content type], where version is added_in minus one; each inner list holds
	/// icon ids.
	/// </summary>
	private NSMutableArray<NSMutableArray<NSMutableArray>> m_iconChoices;
	private NSArray<UIView> m_viewArray;
	private NSArray<UIView> m_flashingViewArray;
	private NSArray<WQImageView> m_iconViewArray;

	public NewContentFlashersView()
	{
		
	}
	
	// called externally from Settlement Screen IV controller on view loaded if required
	public virtual void showNewContent()
	{
		NSMutableArray[] iconChoices = new NSMutableArray[4];
		
		// Visits version 2 and then version 1, which are indices 1 and 0 of m_iconChoices.
		for (int i=2; i>0; i--)
		{
			int versionIndex = i-1;
			int sinceInstalled = GameSettings.it().getSecondsSinceVersionInstalled((uint)i);
			// Skips a version installed more than 28 days (2,419,200 seconds) ago, so only recent
			// content is pooled.
			if (sinceInstalled > (60*60*24*28))
				continue;
			
			// content is good enough to use, add to the available pool
			for (int j=0; j<4; j++)
			{
				if (m_iconChoices[versionIndex][j] == null)
					continue;
					
				NSArray array = m_iconChoices[versionIndex][j];
				// The first version found for a type copies its list and later ones append, so a
				// type present in both versions pools both sets.
				if (iconChoices[j] == null) 
					iconChoices[j] = NSMutableArray.arrayWithArray(array);
				else
					iconChoices[j].addObjectsFromArray(array);
			}
		}

		float down = 0;
		UIView upperView = m_viewArray[0];
		UIView lowerView = m_viewArray[1];
		// Row pitch: the vertical distance between the first two rows. Each hidden row moves the
		// rows after it up by this amount.
		down = lowerView.frame.origin.y - upperView.frame.origin.y;
		
		// now take out empty slots
		float up = 0;
		for (int i=0; i<4; i++)
		{
			UIView flasherView = m_viewArray[i];
			int index = flasherView.tag;
			// The row's tag selects its content type. An empty type hides the row and adds one
			// pitch to the shift: with a pitch of 40 and the second row empty, rows three and four
			// move up by 40.
			if (iconChoices[index] == null || iconChoices[index].count() == 0)
			{
				flasherView.alpha = 0.0f;
				up += down;
				continue;
			}
			
			// update frame
			CGRect frame = flasherView.frame;
			// Moves the row up by the total height of the hidden rows before it.
			frame.origin.y -= up;
			flasherView.frame = frame;
			flasherView.alpha = 1.0f;
			
			// now set the icon id on the image view
			WQImageView iconView = m_iconViewArray[index];
			// Picks a random entry from the pooled list for this type.
			int entryIndex = RandomNumbers.NextNumber() % iconChoices[index].count();
			int imageID = iconChoices[index][entryIndex].intValue();
			iconView.setImageID(imageID);
		}
	}
	
	public override object initWithCoder(NSCoder aDecoder)
	{
		base.initWithCoder(aDecoder);
		if (this != null)
		{
			// query database to see which icons are which
			m_iconChoices = new NSMutableArray<NSMutableArray<NSMutableArray>>();
			
			// Each row holds a content type, an icon id and the version the content was added in.
			SQLResult sqlResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT content_type,icon_id,added_in FROM NewContentFlashersIconID")));
			int rows = sqlResult.getRowCount();
			
			// first workout how many types of content we have
			int contentTypes = 0;
			int versions = 0;
			
	        // The first pass only sizes the table: types 0 to 3 with added_in values 1 to 2 give 4
	        // content types and 2 versions.
	        for (int entry = 0; entry < rows; entry++)
			{
				int contentType = sqlResult.intForColumnIndex(entry, 0);
				if (contentType >= contentTypes)
					contentTypes = contentType + 1;
					
				int contentAddedIn = sqlResult.intForColumnIndex(entry, 2) - 1;
				if (contentAddedIn >= versions)
					versions = contentAddedIn + 1;
			}
			
			// Every version gets an empty list for each content type, so indexing by
			// [version][type] always finds a list.
			for (int v=0; v<versions; v++)
			{
				NSMutableArray<NSMutableArray> versionArray = new NSMutableArray<NSMutableArray>();
				for (int c=0; c<contentTypes; c++)
				{
					versionArray.addObject(new NSMutableArray());
				}
				m_iconChoices.addObject(versionArray);
			}
			
			// check which expansions we have
			SQLResult expansionsSqlResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT store_kit_token,expansion_type_id FROM ExpansionPacks")));
			
	       	// The second pass reads the same rows again to fill the lists.
	       	for (int entry = 0; entry < rows; entry++)
			{
				int contentType = sqlResult.intForColumnIndex(entry, 0);
				int contentAddedIn = sqlResult.intForColumnIndex(entry, 2) - 1;
				
				// Keeps only content types below 4 and added_in values up to 3.
				if (contentType >= 4 || contentAddedIn > 2)
					continue;
				if (contentAddedIn >= m_iconChoices.count())
					continue;
				
				// check if we've purchased this content
				bool hasRequiredExpansion = true;
				int numFoundExpansions = 0;
				// Scans the expansion packs whose type matches this content and stops at the first
				// matching pack that has not been purchased.
				for (int e=0; e<expansionsSqlResult.getRowCount() && hasRequiredExpansion == true; e++)
				{
					bool correctExpansionType = false;
					switch ((eNewContentFlasherType)contentType)
					{
						case eNewContentFlasherType.eNewContentEnemies:		correctExpansionType = expansionsSqlResult.intForColumnIndex(e, 1) == 4;	break;
						case eNewContentFlasherType.eNewContentWarriors:	correctExpansionType = expansionsSqlResult.intForColumnIndex(e, 1) == 1;	break;
						case eNewContentFlasherType.eNewContentRegions:		correctExpansionType = expansionsSqlResult.intForColumnIndex(e, 1) == 2;	break;
						case eNewContentFlasherType.eNewContentItems:		correctExpansionType = expansionsSqlResult.intForColumnIndex(e, 1) == 3;	break;
					}
					
					if (correctExpansionType)
					{
						if (Store.defaultStore().isProductPurchasedFromIdentifier(expansionsSqlResult.stringForColumnIndex(e, 0)))
						{
							++numFoundExpansions;
						}
						else 
						{
							hasRequiredExpansion = false;
						}
						
					}					
				}
				   
				// Content is dropped when at least one matching pack exists and all of them are
				// purchased; it is kept when no pack matches or any matching pack is not
				// purchased.
				if (hasRequiredExpansion && numFoundExpansions > 0)
					continue;
				
				if (contentType < m_iconChoices[contentAddedIn].count())
				{
					m_iconChoices[contentAddedIn][contentType].addObject(sqlResult.intForColumnIndex(entry, 1));
				}
			}
		}
		
		return this;
	}

	// deconstructs the game object
	private void dealloc() 
	{
		m_viewArray.release();
		m_flashingViewArray.release();
		m_iconViewArray.release();
		m_iconChoices.release();
		
		base.dealloc();
	}
	
	public override void awakeFromNib()
	{
		base.awakeFromNib();
		
		// Sorting by tag lets showNewContent use a row's tag as the index into m_iconViewArray.
		m_viewArray.Sort(UIView.compareTag);
		m_flashingViewArray.Sort(UIView.compareTag);
		m_iconViewArray.Sort(UIView.compareTag);
		
		animateFlashers();
	}
	
	private void animateFlashers()
	{
		// check indication of current state
		UIView tmp = m_flashingViewArray[0];
		// The first flashing view sets the direction: any non-zero alpha fades all views to 0, and
		// zero fades them all to 1.
		float targetAlpha = tmp.alpha != 0 ? 0 : 1;
				
		UIView.animateWithDurationanimationscompletion(1.0f,
			delegate() 
			{
				// animate all these views alpha values
				foreach(UIView view in m_flashingViewArray)
				{
					view.alpha = targetAlpha;
				}
			}, 
			delegate(int finished)
			{
				// Restarts on completion, so the flashers keep pulsing in one-second steps.
				animateFlashers();
			}
		);
	}
}
