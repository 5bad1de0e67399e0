/*
 * Shows a summary of the unit groups that a dungeon spawn event has added.
 * onUnitsSpawnedWithStateandGroupName must come first: it blacks out the view and records the
 * event state, the group name and the group count at that moment. onAllUnitsSpawned then walks
 * only the groups added since, merges them by display name, builds a WQSpawnUnitController with
 * one row per distinct name and fades the summary in. onContinueTapped hands control back to the
 * event state once. show and hide switch DungeonFocus off and back on around the overlay.
 */
using UnityEngine;
using ExtensionMethods;

public class OverlaySpawnUnits : OverlayComponent, WQSpawnUnitDelegate
{
    private UIView m_blacking;
    private UIView m_unitSummaryView;
    private WQSpawnUnitController m_spawnUnitController;
    private DungeonEventSpawnUnits m_state;
    private string m_groupName;
    /// <summary>
    /// Unit-group count when the spawn began; groups at this index and above are the new ones.
    /// </summary>
    private int m_initialGroupCount;

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            showAnimation = OverlayAnimation.eOverlayAnimationFade;
            hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            showAnimationDuration = 0.5f;
            hideAnimationDuration = 0.5f;
            targetTransform = new Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width) / 2.0f, (m_coreView.bounds.size.height - this.view.bounds.size.height) / 2.0f);
            isPortrait = false;
            m_state = null;
            m_groupName = null;
            m_spawnUnitController = null;
        }
        return this;
    }

    public virtual void onUnitsSpawnedWithStateandGroupName(DungeonEventSpawnUnits state, string groupName)
    {
        // The blacking is fully shown and the summary hidden until onAllUnitsSpawned fades it in.
        m_blacking.alpha = 1.0f;
        m_unitSummaryView.alpha = 0.0f;
        m_state = state;
        m_groupName = groupName;
        m_initialGroupCount = Dungeon.it().getUnitGroupCount();
    }

    public virtual void onAllUnitsSpawned()
    {
        int[] counts = new int[5];
        int[] hashes = new int[5];
        int[] iconIDs = new int[5];
        string[] names = new string[5];
        int uniqueCount = 0;
        // Merges the new groups by the hash of their display name and sums their unit counts. For
        // example, Goblin×3, Orc×2, Goblin×4 become Goblin 7 and Orc 2, with uniqueCount 2. Null
        // groups are skipped.
        for (int i = m_initialGroupCount, iEnd = Dungeon.it().getUnitGroupCount(); i < iEnd; i++)
        {
            UnitGroup unitGroup = Dungeon.it().getUnitGroup(i);
            if (unitGroup == null)
                continue;
            string name = GlobalMembersDungeonHelper.getUnitDisplayName(unitGroup.getCSID());
            int hash = name.GetHashCode();
            int j;
            // j stops at a matching slot, or at uniqueCount for a new name. The count is added
            // before the check, so a name's first group starts its slot.
            for (j = 0; j < uniqueCount; j++)
            {
                if (hash == hashes[j])
                    break;
            }
            counts[j] += unitGroup.getUnitCount();
            if (j < uniqueCount)
                continue;
            hashes[j] = hash;
            names[j] = name;
            iconIDs[j] = GlobalMembersDungeonHelper.getUnitIconID(unitGroup.getCSID());
            ++uniqueCount;
        }
        // Any earlier controller is detached and released before a new one is built, sized to
        // uniqueCount rows.
        if (m_spawnUnitController != null)
        {
            if (m_spawnUnitController.view.superview != null)
            {
                m_spawnUnitController.view.removeFromSuperview();
            }
            m_spawnUnitController.release();
            m_spawnUnitController = null;
        }
        m_spawnUnitController = new WQSpawnUnitController().initSpawnUnitView(uniqueCount);
        m_spawnUnitController.delegateVar = this;
        m_spawnUnitController.view.alpha = 1.0f;
        m_unitSummaryView.addSubview(m_spawnUnitController.view);
        if (m_spawnUnitController.m_groupNameLabel != null)
            m_spawnUnitController.m_groupNameLabel.setText(m_groupName);
        // Row i shows the summed count, name and icon of slot i, in first-seen order.
        for (int i = 0; i < uniqueCount; i++)
        {
            ELROREL.UILabel countLabel = m_spawnUnitController.m_enemyCountLabels.objectAtIndex(i);
            countLabel.setText(NSString.stringWithFormat("X%i", counts[i]));
            countLabel.alpha = 1.0f;
            ELROREL.UILabel nameLabel = m_spawnUnitController.m_enemyNameLabels.objectAtIndex(i);
            nameLabel.setText(names[i]);
            names[i].release();
            nameLabel.alpha = 1.0f;
            WQImageView imageView = m_spawnUnitController.m_enemyIcons.objectAtIndex(i);
            imageView.setImageID(iconIDs[i]);
            imageView.alpha = 1.0f;
        }
        UIView.animateWithDurationanimations(0.5f, () =>
        {
            m_unitSummaryView.alpha = 1.0f;
            return;
        });
    }

    private void dealloc()
    {
        m_blacking.release();
        m_unitSummaryView.release();
        m_groupName.release();
        base.dealloc();
    }

    public override void show()
    {
        // Dungeon focus stays off while the overlay is up and is turned back on in hide.
        DungeonFocus.Enable(false);
        base.show();
    }

    public override void hide()
    {
        DungeonFocus.Enable(true);
        base.hide();
        // The controller is torn down on hide so the next spawn starts fresh.
        if (m_spawnUnitController != null)
        {
            m_spawnUnitController.view.removeFromSuperview();
            m_spawnUnitController.release();
            m_spawnUnitController = null;
        }
    }

    public void onContinueTapped()
    {
        // Acts at most once per spawn: the state is cleared after continueRequested, so later taps
        // return here.
        if (m_state == null)
            return;
        m_state.continueRequested();
        m_state = null;
        m_groupName.release();
        m_groupName = null;
    }
}
