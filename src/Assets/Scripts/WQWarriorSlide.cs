/*
 * A paged strip of warrior portraits. It runs horizontally when the view is wider than tall and
 * vertically otherwise. initWithCoder builds a clipping container with a one-slot scroll view
 * centred in it. refresh fills the scroll view with one square WQWarriorView per eligible warrior,
 * plus an optional Game Center tile, each in a slot of side plus 8. Tapping a portrait or ending a
 * scroll snaps to a page and tells slideDelegate which warrior, or Game Center, is selected.
 * WQWarriorView draws one portrait with an optional level-up badge.
 */
using UnityEngine;



public class WQWarriorSlide : UIView, UIScrollViewDelegate
{

    private UIScrollContainer	m_scrollContainer;
    private ELROREL.UIScrollView				m_scroll;
    /// <summary>
    /// Running length of the laid-out slots along the scroll axis; each icon adds its side plus 8.
    /// </summary>
    private float					m_contentSize;
    /// <summary>
    /// Page count, warriors plus any Game Center tile; taps and snaps are clamped to it.
    /// </summary>
    private int						m_activePartySize;
    /// <summary>
    /// Last page chosen by a tap or a snap; initWithCoder starts it at 1.
    /// </summary>
    private int						m_selectedPage;
    private NSMutableArray				m_icons;
    /// <summary>
    /// Warrior type for each warrior page, in page order. The Game Center tile has no entry, so any
    /// page past its count is that tile.
    /// </summary>
    private NSMutableArray<int>			m_warriorTypeIDs;
    public  WQWarriorSlideDelegate			slideDelegate;
    /// <summary>
    /// Warrior types drawn at half alpha; null means none.
    /// </summary>
    public  NSMutableArray<int>			lowlightWarriors;
    public  WQWarrioSlideMode 	    mode;
    public  bool				    showLevelUp;
    /// <summary>
    /// When false, refresh skips units that are neither alive nor placed.
    /// </summary>
    public  bool				    selectIfDead;

	private Vector2 startPosition;
	private bool isCentering;

    public WQWarriorSlide()
    {
    }




    public virtual void refresh()
    {
        // Old icons are removed and their Unity objects destroyed before the lists are rebuilt, so
        // refresh can run again and again.
        foreach (UIView icon in this.m_icons)
        {
            icon.removeFromSuperview();
            icon.DestroyUnityObjects();
        }
        this.m_icons.removeAllObjects();
        this.m_warriorTypeIDs.removeAllObjects();
        Party party = Adventure.it().getParty();
        NSMutableArray<int> warriorList = null;
        // In dead-dungeon-units mode, the list holds units in the current dungeon group that are
        // neither alive nor placed.
        switch (this.mode)
        {
            case WQWarrioSlideMode.eWQWarriorSlideModeDungeonParty:
                warriorList = party.getDungeonPartyArray();
                break;
            case WQWarrioSlideMode.eWQWarriorSlideModeFullParty:
                warriorList = party.getFullPartyArray();
                break;
            case WQWarrioSlideMode.eWQWarriorSlideModeDeadDungeonUnits:
                warriorList = new NSMutableArray<int>();
                UnitGroup unitGroup = Dungeon.it().getPlayerUnitGroup();
                if (unitGroup != null)
                {
                    int numUnits = unitGroup.getUnitCount();
                    for (int i = 0; i < numUnits; ++i)
                    {
                        Unit unit = unitGroup.getUnit(i);
                        if (unit.isAlive() || unit.isPlaced())
                        {
                            continue;
                        }
                        warriorList.addObject((int)unit.getWarriorTypeID());
                    }
                }
                break;
            
			default:
			break;
		}
        this.m_contentSize = 0.0f;
        this.m_activePartySize = 0;
        // Icons are squares sized to the strip's thickness, which is the shorter side of the
        // frame.
        float maxSize =Mathf.Min(this.frame.size.width, this.frame.size.height);
        int warriorIndex = 0;

        foreach (int warriorNo1 in warriorList)
        {
            WQWarriorType warriorType = (WQWarriorType)warriorNo1;
            Unit unit = Adventure.it().getParty().getWarriorUnit(warriorType);
            // A warrior with no party unit is skipped and gets no page.
            if (unit == null)
            {
                continue;
            }
            if (!this.selectIfDead && !unit.isAlive() && !unit.isPlaced())
            {
                continue;
            }
            UnitMetadata unitMetadata = unit.getMetadata();
            WQWarriorView warriorView = (WQWarriorView)new WQWarriorView().initWithFrame(CGRect.Make(0, 0, maxSize, maxSize));
            warriorView.showLevelUp = this.showLevelUp;
            warriorView.setupForUnit(unit);
            this.m_icons.addObject(warriorView);
            warriorView.alpha = (this.isLowLighted(warriorType)) ? 0.5f : 1;
            // Keeps m_warriorTypeIDs in step with the warrior icons; missing metadata stores 0.
            if (unitMetadata != null)
            {
                this.m_warriorTypeIDs.addObject(NSNumber.numberWithInt((int)unitMetadata.getWarriorTypeID()));
            }
            else
            {
                this.m_warriorTypeIDs.addObject(NSNumber.numberWithInt(0));
            }
            // Each icon sits 4 into its slot along the scroll axis. With a height of 100, slots
            // are 108 long, so the second icon in a horizontal strip sits at x = 108 + 4 = 112.
            if (this.frame.size.width > this.frame.size.height)
            {
                warriorView.transform = CGAffineTransform.MakeTranslation(this.m_contentSize + 4.0f, 0);
            }
            else
            {
                warriorView.transform = CGAffineTransform.MakeTranslation(4.0f, this.m_contentSize + 4.0f);
            }
            this.m_contentSize += 4.0f + maxSize + 4.0f;
            this.m_activePartySize++;
            this.m_scroll.addSubview(warriorView);
            warriorView.backgroundColor = UIColor.clearColor;
            ++warriorIndex;
        }
        // The Game Center tile is added only when the delegate asks for it and the friends list is
        // not empty. It adds a page but no type ID.
        if (this.slideDelegate.getShowGameCenterInWarriorList() && GameCenter.it().getFriendsList().count() != 0)
        {
            WQImageView gcView = (WQImageView)new WQImageView().initWithFrame(CGRect.Make(0, 0, maxSize, maxSize));
            gcView.setImageID(1);
            this.m_icons.addObject(gcView);
            gcView.alpha = 1;
            if (this.frame.size.width > this.frame.size.height)
            {
                gcView.transform = CGAffineTransform.MakeTranslation(this.m_contentSize + 4.0f, 0);
            }
            else
            {
                gcView.transform = CGAffineTransform.MakeTranslation(4.0f, this.m_contentSize + 4.0f);
            }
            this.m_contentSize += 4.0f + maxSize + 4.0f;
            this.m_activePartySize++;
            this.m_scroll.addSubview(gcView);
        }
        // Content extends only along the scroll axis.
        if (this.frame.size.width > this.frame.size.height)
        {
            m_scroll.contentSize = CGSize.Make(this.m_contentSize, 0);
        }
        else
        {
            m_scroll.contentSize = CGSize.Make(0, this.m_contentSize);
        }
    }



    /// <summary>
    /// Runs the end-of-scroll snap again, so the delegate hears about the current page.
    /// </summary>
    public virtual void nudge()
    {
        this.scrollViewDidEndDecelerating(this.m_scroll);
    }


    public virtual WQWarriorType getSelectedWarrior()
    {
        WQWarriorType warriorType = (WQWarriorType)this.m_selectedPage;
        return warriorType;
    }



    /// <summary>
    /// Finds the warrior's page index. If the type is not in the list, the offset stays as it is
    /// and only the content size is reset.
    /// </summary>
    public virtual void setSelectedWarrior(WQWarriorType warriorType)
    {
        int index = 0;
        foreach (int warriorTypeObj in this.m_warriorTypeIDs)
        {
            if (warriorTypeObj == (int)warriorType)
                break;
            ++index;
        }
        if (index >= this.m_warriorTypeIDs.count())
        {
            if (this.frame.size.width > this.frame.size.height)
            {
                this.m_scroll.contentSize = CGSize.Make(this.m_contentSize, 0);
            }
            else
            {
                this.m_scroll.contentSize = CGSize.Make(0, this.m_contentSize);
            }
            return;
        }
        if (this.frame.size.width > this.frame.size.height)
        {
            // A page is as long as the scroll frame, so page 2 in a 108 wide strip means an offset
            // of 216.
            float offsetX = this.m_scroll.frame.size.width;
            Vector2 movePoint = new Vector2((float)index * offsetX, (float)this.m_scroll.contentOffset.y);
            this.m_scroll.setContentOffset(movePoint);
        }
        else
        {
            float offsetY = this.m_scroll.frame.size.height;
            Vector2 movePoint = new Vector2((float)this.m_scroll.contentOffset.x, (float)index * offsetY);
            this.m_scroll.setContentOffset(movePoint);
        }
    }

    private void dealloc()
    {
        this.m_scrollContainer.release();
        this.m_scroll.release();
        this.m_warriorTypeIDs.release();
        this.m_icons.release();
        this.lowlightWarriors = null;
        base.dealloc();
    }


    public override object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);

        if (this != null)
        {
            this.m_icons = new NSMutableArray();
            this.m_warriorTypeIDs = new NSMutableArray<int>();

            float width = this.frame.size.width;
            float height = this.frame.size.height;

            // The scroll frame is one slot long along the scroll axis, so each page holds one
            // icon; a 400 by 100 frame gives 108.
            float scrollSize = 4.0f + (this.frame.size.width > this.frame.size.height ? height : width) + 4.0f;

            this.m_scrollContainer = (UIScrollContainer)new UIScrollContainer().initWithFrame(CGRect.Make(0, 0, width, height));
            this.m_scrollContainer.transform = CGAffineTransform.MakeTranslation(0, 0);
            this.m_scrollContainer.backgroundColor = UIColor.clearColor;
            this.m_scrollContainer.clipsToBounds = true;
            this.addSubview(this.m_scrollContainer);
            
            if (this.frame.size.width > this.frame.size.height)
            {
                this.m_scroll = (ELROREL.UIScrollView)new ELROREL.UIScrollView().initWithFrame(CGRect.Make((float)0, (float)0, (float)scrollSize, (float)height));
                // Centres the one-slot scroll frame in the container: (400 - 108) / 2 = 146.
                this.m_scroll.transform = CGAffineTransform.MakeTranslation(m_scrollContainer.frame.size.width / 2 - scrollSize / 2, 0);
				this.m_scroll.unityScrollView.movement = UIScrollView.Movement.Horizontal;
			}
            else
            {
                this.m_scroll = (ELROREL.UIScrollView)new ELROREL.UIScrollView().initWithFrame(CGRect.Make((float)0, (float)0, (float)width, (float)scrollSize));
                this.m_scroll.transform = CGAffineTransform.MakeTranslation(0, m_scrollContainer.frame.size.height / 2 - scrollSize / 2);
				this.m_scroll.unityScrollView.movement = UIScrollView.Movement.Vertical;
            }

            // start position
            startPosition = new Vector2(m_scroll.transform.tx, -m_scroll.transform.ty);

            // No clipping and no culling on the panel, with clipsToBounds off, keep neighbouring
            // portraits drawn outside the one-page frame. The container's clipsToBounds sets the
            // outer limit.
            this.m_scroll.unityPanel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
			this.m_scroll.unityPanel.suppressCulling = true;

			this.m_scroll.backgroundColor = UIColor.clearColor;
            // Paging snaps one slot at a time.
            this.m_scroll.pagingEnabled = true;
            this.m_scroll.clipsToBounds = false;
            this.m_scroll.showsHorizontalScrollIndicator = false;
            // Registers this slide as the scroll view's delegate, which makes it the receiver of
            // scrollViewDidEndDecelerating.
            this.m_scroll.delegateVar = this;
            this.m_scrollContainer.scrollView = this.m_scroll;
            this.m_scrollContainer.addSubview(this.m_scroll);
            this.m_contentSize = 0.0f;
            this.m_activePartySize = 0;
		
	        this.m_selectedPage = 1;
		
	        this.slideDelegate = null;
		
	        this.lowlightWarriors = null;
		
	        this.showLevelUp = false;
		
	        this.selectIfDead = false;
		
	        this.mode = WQWarrioSlideMode.eWQWarriorSlideModeFullParty;
		}

	    // Adds key navigation on the parent of the Unity scroll view, when there is one.
	    if (this.m_scroll.unityScrollView != null)
        {
            KeyNavScroll keyNavScroll = m_scroll.unityScrollView.transform.parent.gameObject.AddComponent<KeyNavScroll>();
        }

		return this;
    }


    private void onButtonPressed(object sender)
    {
    }


    private bool isLowLighted(WQWarriorType warriorType)
    {
        if (this.lowlightWarriors == null)
        {
            return false;
        }
        foreach (int lowWarriorCheck in this.lowlightWarriors)
        {
            if (lowWarriorCheck == (int)warriorType)
            {
                return true;
            }
        }
        return false;
    }


    public void scrollViewClicked()
    {
        // Converts the touch into the scroll panel's local space. Local y falls going down a
        // vertical strip, hence the negation below.
        Vector3 screenPos = new Vector3(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
        Vector3 worldPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
        Vector3 localPos = m_scroll.unityPanel.transform.InverseTransformPoint(worldPos);

        float offset;

        if (this.frame.size.width > this.frame.size.height)
        {
            offset = (float)this.m_scroll.frame.size.width;
        }
        else
        {
            offset = (float)this.m_scroll.frame.size.height;
        }

        // The page index is the local position divided by the page size, rounded down; x = 250 in
        // a 108 wide strip gives page 2. Taps outside 0 to m_activePartySize - 1 are ignored.
        int clickIndex = (int)Mathf.FloorToInt((this.frame.size.width > this.frame.size.height ? localPos.x : -localPos.y) / offset);

        if (clickIndex >= 0 && clickIndex < m_activePartySize)
        {

            if (this.frame.size.width > this.frame.size.height)
            {
                this.m_scroll.contentOffset = new Vector2((float)clickIndex * (float)offset, (float)this.m_scroll.contentOffset.y);
            }
            else
            {
                this.m_scroll.contentOffset = new Vector2((float)this.m_scroll.contentOffset.x, (float)clickIndex * (float)offset);
            }

            if (this.slideDelegate != null)
            {
                // Indexes past the warrior IDs belong to the Game Center tile.
                if (clickIndex >= this.m_warriorTypeIDs.count())
                {
                    slideDelegate.onGameCenterSelected();
                }
                else
                {
                    slideDelegate.onWarriorChanged((WQWarriorType)this.m_warriorTypeIDs.objectAtIndex(clickIndex));
                }
            }
            this.m_selectedPage = clickIndex;

        }
    }

    public void scrollViewDidEndDecelerating(ELROREL.UIScrollView scrollView)
    {

        // With no pages, the selection resets to 0 and the delegate is told that no warrior is
        // chosen.
        if (this.m_activePartySize < 1)
        {
            this.m_selectedPage = 0;
            this.slideDelegate.onWarriorChanged(WQWarriorType.eWQWarriorNone);
            return;
        }
        float offset;
        if (this.frame.size.width > this.frame.size.height)
        {
            offset = (float)this.m_scroll.frame.size.width;
        }
        else
        {
            offset = (float)this.m_scroll.frame.size.height;
        }
        float offsetModifier = (float)offset * 0.5f;
        // Adding half a page before dividing rounds to the nearest page: an offset of 170 with 108
        // pages gives floor(224 / 108) = 2. The result is then clamped to the valid pages.
        int page = (int)Mathf.FloorToInt((offsetModifier + (this.frame.size.width > this.frame.size.height ? scrollView.contentOffset.x : scrollView.contentOffset.y)) / offset);
        if (page < 0)
        {
            page = 0;
        }
        if (page >= this.m_activePartySize)
        {
            page = this.m_activePartySize - 1;
        }
        if (slideDelegate != null)
        {
            if(page >= m_warriorTypeIDs.count())
            {
                slideDelegate.onGameCenterSelected();
            }
            else
            {
                this.slideDelegate.onWarriorChanged((WQWarriorType)this.m_warriorTypeIDs.objectAtIndex(page));
            }
        }
        this.m_selectedPage = page;
        // Snaps the offset exactly onto the chosen page.
        if (this.frame.size.width > this.frame.size.height)
        {
            scrollView.contentOffset = new Vector2((float)page * (float)offset, (float)scrollView.contentOffset.y);
        }
        else
        {
            scrollView.contentOffset = new Vector2((float)scrollView.contentOffset.x, (float)page * (float)offset);
        }
	}
}

/// <summary>
/// One square portrait with a level-up badge near its lower left corner.
/// </summary>
public class WQWarriorView : UIView
{
    /// <summary>
    /// Image ID shown in the badge when a level-up is available.
    /// </summary>
    private const int kLevelUpIndicator = 52;

    private WQImageView m_portrait;
    private WQImageView m_levelUpIcon;
    public  bool showLevelUp;
    public WQWarriorView()
    {
    }



    public virtual void setupForUnit(Unit unit)
    {
        if (unit == null)
        {
            return;
        }
        UnitMetadata unitMetadata = unit.getMetadata();
        if (unitMetadata == null)
        {
            return;
        }
        this.m_portrait.setImageID(unitMetadata.getCharacterIconID());
        // The badge is cleared first, so a reused view drops a stale badge when the unit can no
        // longer level up.
        this.m_levelUpIcon.image = null;
        if (this.showLevelUp && unitMetadata.canLevelUp())
        {
            this.m_levelUpIcon.setImageID(WQWarriorView.kLevelUpIndicator);
        }
        this.backgroundColor = UIColor.clearColor;
        this.m_portrait.backgroundColor = UIColor.clearColor;
    }


    /// <summary>
    /// Resets only the badge and the backgrounds; the portrait image is left as it is.
    /// </summary>
    public virtual void setupForWarriorType(WQWarriorType warriorType)
    {
        this.showLevelUp = false;
        this.m_levelUpIcon.image = null;
        this.backgroundColor = UIColor.clearColor;
        this.m_portrait.backgroundColor = UIColor.clearColor;
    }

    private void dealloc()
    {
        this.m_levelUpIcon.release();
        this.m_portrait.release();
        base.dealloc();
    }


    public override UIView initWithFrame(CGRect frame)
    {
        base.initWithFrame(frame);
        if (this != null)
        {
            this.initialiseWarriorView();
        }
        return this;
    }

    public override object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);

        if (this != null)
        {
            this.initialiseWarriorView();
        }
        return this;
    }
    

    private void initialiseWarriorView()
    {
        this.backgroundColor = UIColor.clearColor;
        this.showLevelUp = false;
        CGRect portraitFrame = CGRect.Make(0f, 0f, this.frame.size.width,
                                                    this.frame.size.height);
        float iconHeightMultiplier = 0.25f;
        float iconWidthMultiplier = 0.125f;
        // The badge is a quarter of the view's size, an eighth in from the left and an eighth up
        // from the bottom. In a 100 view it sits at (12.5, 62.5) with a side of 25.
        CGRect incrementFrame = CGRect.Make(this.frame.size.width * iconWidthMultiplier,
                                                         this.frame.size.height - (this.frame.size.height * iconHeightMultiplier) - (this.frame.size.height * iconWidthMultiplier),
                                                         this.frame.size.width * iconHeightMultiplier,
                                                         this.frame.size.height * iconHeightMultiplier);
        this.m_portrait = (WQImageView)new WQImageView().initWithFrame(portraitFrame);
        this.addSubview(this.m_portrait);
        this.m_portrait.backgroundColor = UIColor.clearColor;
        this.m_levelUpIcon = (WQImageView)new WQImageView().initWithFrame(incrementFrame);
        this.addSubview(this.m_levelUpIcon);
        this.m_levelUpIcon.backgroundColor = UIColor.clearColor;
    }
}
