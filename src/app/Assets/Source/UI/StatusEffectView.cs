/*
 * Shows one status effect as a named label on a coloured backing and, on a long press, opens more
 * detail about it. setTalent caches the talent's ID, journal page and generated description,
 * because onLongPress later reads only those cached values to choose between the journal overlay
 * and the talent overlay. A null talent hides the view.
 */
using UnityEngine;

public class StatusEffectView : UIView, UIGestureRecognizerDelegate
{
		private ELROREL.UILabel m_label;
		private UIImageView m_backing;
		private string m_talentDescription;
		private int m_talentID;
		private int m_journalPageID;

		public StatusEffectView ()
		{
		}

		/// <summary>
		/// The backing image follows the effect type: positive and negative have their own
		/// backings, and magic uses the neutral one. Any other type leaves the previous image in
		/// place.
		/// </summary>
		public virtual void setTalent (IUnitTalent talent)
		{
				if (talent != null) {
						m_talentID = talent.getID ();
						m_journalPageID = talent.getJournalPageID ();
						m_talentDescription = GlobalMembersAbilityHelper.AutogenerateTalentDescription (talent);

						m_label.setText (talent.getDisplayName ());

						switch (talent.getStatusEffectType ()) {
						case eStatusEffectType.eStatusEffectPositive:
								m_backing.setImage (UIImage.imageNamed ("InsertBacking_positive.png"));
								break;
						case eStatusEffectType.eStatusEffectNegative:
								m_backing.setImage (UIImage.imageNamed ("InsertBacking_Negative.png"));
								break;
						case eStatusEffectType.eStatusEffectMagic:
								m_backing.setImage (UIImage.imageNamed ("InsertBacking_Neutral.png"));
								break;
						default:

								break;
						}

						alpha = 1;
				} else {
						m_talentID = 0;
						alpha = 0;
				}
		}

		/// <summary>
		/// Acts once per press, at the Began state. A journal page takes precedence over the talent
		/// card, and when both IDs are zero nothing opens.
		/// </summary>
		public virtual void onLongPress(UILongPressGestureRecognizer gesture)
		{
				if (gesture.state != UIGestureRecognizerState.Began) {
						return;
				}

				if (m_journalPageID != 0) {
						var overlayJournal = (OverlayJournal)OverlayManager.it ().getComponent (OverlayComponentType.eOverlayJournal);
						overlayJournal.showJournalPageWithPageID (m_journalPageID);
				} else if (m_talentID != 0) {
						var overlayTalent = (OverlayTalent)OverlayManager.it ().getComponent (OverlayComponentType.eOverlayTalent);
						overlayTalent.displayWithTalentIDwithDesc (m_talentID, m_talentDescription);
				}
		}

		public override object initWithCoder (NSCoder aDecoder)
		{
				base.initWithCoder(aDecoder);

				if (this != null) {
						m_talentID = 0;
						m_journalPageID = 0;
				}

				return this;
		}

		private void dealloc ()
		{
				ExtensionMethods.Extensions.release(m_talentDescription);
				m_label.release ();
				m_backing.release ();

				base.dealloc ();
		}

}
