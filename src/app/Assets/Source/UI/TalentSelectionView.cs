/*
 * Lays a flat talent list out over three rows of five slots, clears the slots left over, and
 * relays taps from every slot to a delegate's callback. awakeFromNib points each row at
 * onTalentTapped, which forwards a tap only while a delegate is set. The delegate is set by
 * setTalentListwithDelegateandCallback and cleared by reset. setupOutletCollections sorts the rows
 * and their views by tag so that list position matches screen position.
 */
using System;
using UnityEngine;

public class TalentSelectionView : UITouchlessView
{
		private const int NUM_TALENT_ROWS = 3;
		private const int NUM_TALENT_SLOTS = 5;

		private NSArray<TalentGroupView> m_talentGroups;
		UnitTalentList m_talentList = new UnitTalentList();
		private object /* __weak */ m_delegate;
		private TalentCallback m_callback;

		public TalentSelectionView ()
		{
		}

		/// <summary>
		/// Matches by reference against the talent each slot holds. With no match it falls back to
		/// the first view of the first row that has any views, and it returns null only when every
		/// row is empty.
		/// </summary>
		public TappableTalentView findSelectedViewOrDefault (IUnitTalent t)
		{
				foreach (TalentGroupView tgView in m_talentGroups) {
						foreach (TappableTalentView ttView in tgView.m_talentViews) {
								if (ttView != null) {
										if (ttView.m_talent != null) {
												if (ttView.m_talent == t) {
														return ttView;	
												}
										}
								}
						}
				}

				foreach (TalentGroupView tgView in m_talentGroups) {

					if(tgView.m_talentViews.Count > 0) {
							return tgView.m_talentViews [0];
					}
				}

				return null;
		}

		public virtual void setupOutletCollections ()
		{
				m_talentGroups.Sort (UIView.compareTag);

				foreach (TalentGroupView view in m_talentGroups) {
						view.setupOutletCollection ();
				}
		}

		public override void awakeFromNib ()
		{
				base.awakeFromNib ();
				foreach (TalentGroupView view in m_talentGroups) {
						view.setDelegateandCallback (this, onTalentTapped);
				}

				m_delegate = null;
				m_callback = null;
				autoresizesSubviews = false;
		}

		public virtual void setColourMotif (string motif)
		{
				foreach (TalentGroupView view in m_talentGroups) {
						view.setColourMotif (motif);
				}
		}

		/// <summary>
		/// Fills slots in order: with seven talents, row 0 takes slots 0 to 4 and row 1 takes slots
		/// 0 and 1. The second loop then clears row 1 slots 2 to 4 and all of row 2. The talents
		/// are also copied into m_talentList for getTalentList.
		/// </summary>
		public virtual void setTalentListwithDelegateandCallback (UnitTalentList talentList, object /* __weak */ delegateVar,
		                                                          TalentCallback callback)
		{
				m_talentList.clear ();

				int talentCount = 0;
				int groupId = 0;
				TalentGroupView talentGroup = m_talentGroups.objectAtIndex (groupId);
				foreach (IUnitTalent talent in talentList) {
						m_talentList.Add (talent);
						talentGroup.setTalentforSlot (talent, talentCount);		

						++talentCount;
				
						if (talentCount >= NUM_TALENT_SLOTS) {
								talentCount = 0;
								groupId++; 

								if (groupId < NUM_TALENT_ROWS) {
										talentGroup = m_talentGroups.objectAtIndex (groupId);
								}
						}
				}			

				// Toggle off any remaining talent slots
				while (groupId < NUM_TALENT_ROWS) {
						talentGroup.setTalentforSlot (null, talentCount);
						++talentCount;

						if (talentCount >= NUM_TALENT_SLOTS) {
								talentCount = 0;
								groupId++; 

								if (groupId < NUM_TALENT_ROWS) {
										talentGroup = m_talentGroups.objectAtIndex (groupId);
								}
						}
				}

				m_delegate = delegateVar;
				m_callback = callback;
		}

		public virtual void reset ()
		{
				m_delegate = null;
				m_callback = null;
		}

		public virtual void refresh ()
		{
				foreach (TalentGroupView view in m_talentGroups) {
						view.refresh ();
				}
		}

		public virtual object getDelegate ()
		{
			return m_delegate;
		}

		public virtual UnitTalentList getTalentList ()
		{
				return m_talentList;
		}

		private void dealloc ()
		{
				m_talentGroups.release();
				base.dealloc ();
		}

		private void onTalentTapped (IUnitTalent talent)
		{
				// Make sure we aren't in "Entry" mode (for instance) for which we 
				// don't set a delegate.
				if (m_delegate != null) {
						m_callback (talent);
				}
		}
}
