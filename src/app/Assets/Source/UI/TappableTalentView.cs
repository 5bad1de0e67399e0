/*
 * Shows one talent slot with its name, a cost or uses count, a backing image for its state and an
 * optional expand button, and turns taps, upward swipes and long presses into actions.
 * awakeFromNib wires the three gestures onto m_gestureView and loads the enabled, disabled and
 * pressed backings, which refresh later picks between. setTalentList filters the candidate talents
 * for the slot and setTalent binds one of them. A swipe opens a selector that calls setTalent back
 * with the chosen talent, and taps go to the callback stored by setDelegateandCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using RectangleF = UnityEngine.Rect;
using Rectangle = UnityEngine.Rect;

public class TappableTalentView : UITouchlessView, UIGestureRecognizerDelegate
{
		private ELROREL.UILabel m_selectedTalentNameLabel;
		private ELROREL.UILabel m_manaCostLabel;
		private ELROREL.UIButton m_expandButton;
		private UIImageView m_backingImageView;
		private UIImageView m_leftMotifView;
		private UIImageView m_colourMotifView;
		public UIView m_gestureView;

		public IUnitTalent /* __weak */ m_talent;
		private UnitTalentList m_talentList = new UnitTalentList();

		private UIColor m_manaCostColor;
		private UIColor m_usesRemainingColor;

		private object /* __weak */ m_delegate;
		private TalentCallback m_callback;

		private UIImageHandle m_enabledImage = new UIImageHandle();
		private UIImageHandle m_disabledImage = new UIImageHandle();
		private UIImageHandle m_highlightedImage = new UIImageHandle();

		//---------------------------------------
		public TappableTalentView ()
		{
		}

		public override void awakeFromNib ()
		{
				base.awakeFromNib ();

				UITapGestureRecognizer v_gesture = new UITapGestureRecognizer ().initWithTargetaction (this, onTap);
				m_gestureView.addGestureRecognizer (v_gesture);
				v_gesture.release ();

				UISwipeGestureRecognizer v_swipeGesture = new UISwipeGestureRecognizer ().initWithTargetaction (this, onExpandTapped);
				v_swipeGesture.direction = (UISwipeGestureRecognizerDirection.Up);
				m_gestureView.addGestureRecognizer (v_swipeGesture);
				v_swipeGesture.release ();

				UILongPressGestureRecognizer v_pressGesture = new UILongPressGestureRecognizer ().initWithTargetaction (this, onLongPress);
				m_gestureView.addGestureRecognizer (v_pressGesture);
				v_pressGesture.release ();

				// One loader is reused for all three backings, and only the filename changes
				// between requests, so the asset type and png extension carry over.
				AssetInit v_assetLoader = new AssetInit (eAssetType.eAssetTypeUIImage);
				v_assetLoader.setFilename ("Entry_Front");
				v_assetLoader.setExtension ("png");
				m_enabledImage = (UIImageHandle)AssetManager.it ().getAsset (v_assetLoader);

				v_assetLoader.setFilename ("Entry_Front_Disabled");
				m_disabledImage = (UIImageHandle)AssetManager.it ().getAsset (v_assetLoader);

				v_assetLoader.setFilename ("Entry_Front_Press");
				m_highlightedImage = (UIImageHandle)AssetManager.it ().getAsset (v_assetLoader);
		}

		/// <summary>
		/// Sets the two label colours and stores the delegate and callback. It returns this so it
		/// can be chained after construction.
		/// </summary>
		public virtual object initWithDelegateandCallback (object /* __weak */ delegateVar, TalentCallback /* __weak */ callback)
		{
				m_manaCostColor = UIColor.colorWithRedgreenbluealpha (0.6f, 0.6f, 1.0f, 1.0f);
				m_usesRemainingColor = UIColor.colorWithRedgreenbluealpha (1.0f, 0.6f, 1.0f, 1.0f);
				setDelegateandCallback (delegateVar, callback);

				return this;
		}

		/// <summary>
		/// A nonzero mana cost is shown in blue. At zero cost the label turns tan and shows uses
		/// instead. For an item, it shows the item's remaining uses, or hides the count when the
		/// template allows 0 max uses, and the item's name replaces the talent's. A one-time talent
		/// shows 0 or 1 depending on whether it was used. Otherwise the count is hidden.
		/// </summary>
		public virtual void setTalent (IUnitTalent talent)
		{
				m_talent = talent;

				if (talent != null) {
						alpha = 1;

						m_selectedTalentNameLabel.setText (talent.getDisplayName ());

						int cost = GlobalMembersDungeonHelper.getManaCostForTalent (talent.getOwner (), talent.getID ());
			
						if (cost != 0) {
								m_manaCostLabel.setText (NSString.stringWithFormat ("%i", cost));
								m_manaCostLabel.setTextColor (UIColor.colorWithRedgreenbluealpha (0.6f, 0.6f, 1.0f, 1.0f));
								m_manaCostLabel.alpha = 1.0f;
						} else {
								// Uses Remaining
								m_manaCostLabel.setTextColor (UIColor.colorWithRedgreenbluealpha (0.71f, 0.63f, 0.51f, 1.0f));
								ItemInstance item = talent.getItemInstance ();
								int numUses = 0;
								if (item != null) {
										m_selectedTalentNameLabel.setText (item.getDisplayName ());

										if (item.getItemTemplate ().getMaxNumUses () == 0) {
												m_manaCostLabel.alpha = 0;
										} else {
												numUses = item.getNumUsesRemaining ();

												m_manaCostLabel.setText (NSString.stringWithFormat ("%i", numUses));
												m_manaCostLabel.alpha = 1.0f;
										}
								} else if (talent.isOneTimeUse ()) {
										if (talent.getHasBeenOneTimeUsed ()) {
												m_manaCostLabel.setText ("0");
										} else {
												m_manaCostLabel.setText ("1");
										}
										m_manaCostLabel.alpha = 1.0f;
								} else {
										m_manaCostLabel.alpha = 0;
								}
						}

						// refresh picks the backing image and may animate the expand button; the
						// lines below then set the button's alpha directly from the current list.
						refresh ();
				} else {
						alpha = 0;
				}

				if (m_expandButton != null) {
						// If there's multiple talents, then we should expand!
						if (m_talentList.size () <= 1) {
								m_expandButton.alpha = 0;
						} else {
								m_expandButton.alpha = 1;
						}
				}
		}

		/// <summary>
		/// Keeps the candidates for this slot. The powerstore is looked up on the first talent's
		/// owner. Without one every talent is kept; with a store of type A, only talents of type A
		/// or of no magic type stay. An empty input leaves the list empty and the expand button
		/// untouched.
		/// </summary>
		public virtual void setTalentList (UnitTalentList talentList)
		{
				m_talentList.clear ();

				if (talentList.empty ()) {
						return;
				}

				var talent = talentList.front ();
				var owner = talent.getOwner ();
				var powerStore = (UnitTalentPowerStore)owner.getTalent ("powerstore");

				if (powerStore == null) { 
						// No powerstore, so it will take all talents no matter what type
						m_talentList.AddRange (talentList);

						// Okay, if there's multiple talents, there should be a expand
						// button of some kind to show it
						if (m_expandButton != null) {
								if (talentList.size () <= 1) {
										m_expandButton.alpha = 0;
								} else {
										m_expandButton.alpha = 1;
								}
						}

						return;
				}

				WQMagicType magicType = powerStore.getMagicType ();
				foreach (var cTalent in talentList) {
						if (cTalent.getMagicType () == WQMagicType.eWQMagicTypeNone || cTalent.getMagicType () == magicType) {
								m_talentList.Add (cTalent);
						}
				}

				// Okay, if there's multiple talents, there should be a expand
				// button of some kind to show it
				if (m_expandButton != null) {
						if (m_talentList.size () <= 1) {
								m_expandButton.alpha = 0;
						} else {
								m_expandButton.alpha = 1;
						}
				}
		}

		public virtual void setDelegateandCallback (object /* __weak */ delegateVar, TalentCallback callback)
		{
				m_delegate = delegateVar;
				m_callback = callback;
		}

		/// <summary>
		/// The motif is a sprite name, written to the sprite component on the colour motif view's
		/// widget.
		/// </summary>
		public virtual void setColourMotifImage (string image)
		{
				var motifSprite = m_colourMotifView.unityWidget.GetComponent<UISprite> ();
				motifSprite.spriteName = image;
		}

		public virtual string getColourMotifImage ()
		{
				var motifSprite = m_colourMotifView.unityWidget.GetComponent<UISprite> ();
				return motifSprite.spriteName;
		}

		/*
		 * Interactions
		 */
		public virtual void onTap (UITapGestureRecognizer gesture)
		{
				if (m_callback == null) {
						return;
				}

				m_callback (m_talent);

				if (m_talent.isDisplayingOptions ()) {
						m_backingImageView.setImage (m_highlightedImage.Dereference ().getImage ());
				}
		}

		/// <summary>
		/// Bound to the upward swipe, this needs at least two candidates. It fades the expand
		/// button out over 0.2 seconds and hands the list to the selected-unit overlay with
		/// setTalent as the callback, so the pick rebinds this slot.
		/// </summary>
		public virtual void onExpandTapped (UISwipeGestureRecognizer gesture)
		{
				// If there's no talents to choose from...
				if (m_talentList.size () < 2) {
						return;
				}

				UIView.animateWithDurationanimations (0.2f, () => {
						m_expandButton.alpha = 0.0f;
				});

				// Display the Selector
				var overlaySelectedUnit = (OverlaySelectedUnit)OverlayManager.it ().getComponent (OverlayComponentType.eOverlaySelectedUnit);
				overlaySelectedUnit.showTalentSelectorWithListdelegateandCallback (m_talentList, this, setTalent);
		}

		public virtual IUnitTalent getTalent ()
		{
				return m_talent;
		}

		public virtual UnitTalentList getTalentList ()
		{
				return m_talentList;
		}

		/// <summary>
		/// Chooses by priority. An item-backed talent shows the card for the item's template. A
		/// talent with no journal page shows the talent card if its ID is nonzero. Otherwise the
		/// journal page opens.
		/// </summary>
		public virtual void onLongPress (UILongPressGestureRecognizer gesture)
		{
				if (gesture.state != UIGestureRecognizerState.Began) {
						return;
				}

				ItemInstance item = m_talent.getItemInstance ();
				if (item != null) {
						var overlayItemCard = (OverlayItemCard)OverlayManager.it ().getComponent (OverlayComponentType.eOverlayItemCard);
						overlayItemCard.displayWithItemInstance (item.getItemTemplateID ());
				} else if (m_talent.getJournalPageID () == 0) {
						// this is here because we will show the talent card for inserts which have no journal page nuymber
						// and reuse talent card instead of creating insert card
						if (m_talent.getID () != 0) {
								var overlayTalent = (OverlayTalent)OverlayManager.it ().getComponent (OverlayComponentType.eOverlayTalent);
								overlayTalent.displayWithTalentID (m_talent.getID ());
						}
				} else {
						var overlayJournal = (OverlayJournal)OverlayManager.it ().getComponent (OverlayComponentType.eOverlayJournal);
						overlayJournal.showJournalPageWithPageID (m_talent.getJournalPageID ());
				}
		}

		/// <summary>
		/// The expand button animates only when its target alpha changes, so repeated refreshes
		/// start no new animations. The backing priority is options shown, then not triggerable,
		/// then enabled: a talent that shows options and cannot be triggered gets the pressed
		/// backing.
		/// </summary>
		public virtual void refresh ()
		{
				if (m_talent == null) {
						return;
				}

				if (m_expandButton != null) {
						float oldExpandAlpha = m_expandButton.alpha;
						float newExpandAlpha = 1.0f;

						if (m_talentList.size () <= 1) {
								newExpandAlpha = 0.0f;
						}

						if (newExpandAlpha != oldExpandAlpha) {
								UIView.animateWithDurationanimations (0.2f, () => {
										m_expandButton.alpha = newExpandAlpha;
								});
						}
				}

				if (m_talent.isDisplayingOptions ()) {
						m_backingImageView.setImage (m_highlightedImage.Dereference ().getImage ());
				} else if (!m_talent.canBeTriggered ()) {
						m_backingImageView.setImage (m_disabledImage.Dereference ().getImage ());
				} else {
						m_backingImageView.setImage (m_enabledImage.Dereference ().getImage ());
				}
		}

		/// <summary>
		/// Hides the button without touching the talent list, so a later refresh or setTalent shows
		/// it again when the list holds more than one talent.
		/// </summary>
		public virtual void hideExpandButton ()
		{
				if (m_expandButton != null) {
						m_expandButton.alpha = 0;
				}
		}

		// dealloc
		private void dealloc ()
		{
				m_enabledImage = null;
				m_disabledImage = null;
				m_highlightedImage = null;

				base.dealloc ();
		}
}
