/*
 * Fades in an intro overlay over two seconds and sets its label to the upper-cased display name of
 * the party's current map location.
 */
using System;
using UnityEngine;

public class OverlaySettlementIntro : OverlayComponent
{
    private ELROREL.UILabel m_settlementName;

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        base.initWithViewofType(view, theType);
        name = "Settlement Intro";
        showAnimation = OverlayAnimation.eOverlayAnimationFade;
        hideAnimation = OverlayAnimation.eOverlayAnimationFade;
        showAnimationDuration = 2.0f;
        hideAnimationDuration = 2.0f;
        return this;
    }

    public override void dealloc()
    {
        base.dealloc();
    }

    public override void show()
    {
        base.show();
        int settlementID = Adventure.it().getMapStatus().getCurrentLocationID();
        MapLocation settlementML = MapLocationData.it().getMapLocation(settlementID);
        // If there is no location data for the current ID, a fixed "SETTLEMENT" label is shown
        // instead.
        if (settlementML == null)
        {
            m_settlementName.text = "SETTLEMENT";
            return;
        }
        m_settlementName.text = settlementML.getDisplayName().ToUpper();
    }
}
