/*
 * Holds one row of tappable talent views, ordered by tag, and passes the delegate, callback,
 * refresh and colour motif on to each of them. It tracks filled slots in a bitmask so the whole
 * row hides when no slot holds a talent.
 */
using System;
using UnityEngine;

public class TalentGroupView : UITouchlessView
{
		public NSArray<TappableTalentView> m_talentViews;
		private int m_slotsFilled;

		public TalentGroupView ()
		{
		}

		public virtual void setupOutletCollection ()
		{
				m_talentViews.Sort (UIView.compareTag);
		}

		public virtual void setDelegateandCallback (object /* __weak */ delegateVar, TalentCallback callback)
		{
				foreach (TappableTalentView talentView in m_talentViews) {
						talentView.setDelegateandCallback (delegateVar, callback);
				}

				m_slotsFilled = 0;
		}

		public virtual void refresh ()
		{
				foreach (TappableTalentView talentView in m_talentViews) {
						talentView.refresh ();
				}
		}

		/// <summary>
		/// There is one bit per slot: filling slot 2 sets bit value 4, and clearing every slot
		/// brings the mask to 0 and alpha to 0. The bit is updated even when the slot has no
		/// matching view.
		/// </summary>
		public virtual void setTalentforSlot (IUnitTalent talent, int slot)
		{
				if (talent != null) {
						m_slotsFilled |= (1 << slot);
				} else {
						m_slotsFilled &= ~(1 << slot);
				}

				if (slot < m_talentViews.count ()) {
						var talentView = m_talentViews.objectAtIndex (slot);
						talentView.setTalent (talent);
				}

				if (m_slotsFilled == 0) {
						alpha = 0;
				} else {
						alpha = 1;
				}
		}

		public virtual void setColourMotif (string motif)
		{
				foreach (TappableTalentView talentView in m_talentViews) {
						talentView.setColourMotifImage (motif);
				}
		}

		private void dealloc ()
		{
				m_talentViews.release();
				base.dealloc ();
		}

}
