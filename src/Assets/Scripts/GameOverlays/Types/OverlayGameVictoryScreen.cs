/*
 * End-of-game overlay that writes a recap of the party's story choices into two labels and scrolls
 * them upward. initWithViewofType centres the view inside the core view with fade transitions and
 * leaves the overlay idle. initialiseForDisplay must run next: it fills and positions the text and
 * sets the flag that gameUpdate checks. After that, each update moves both labels up one unit,
 * fades the continue button in, and fades the first label out once the second reaches mid-view.
 * Continue pushes the XP reward dungeon state.
 */
using UnityEngine;

public class OverlayGameVictoryScreen : OverlayComponent {
    private ELROREL.UILabel m_introTextPart1;
    private ELROREL.UILabel m_introTextPart2;
    private ELROREL.UIButton m_continueButton;
    private int m_frameCount;
    private bool m_initialisedForDisplay;

    public OverlayGameVictoryScreen() {
    }

    public virtual void onContinuePressed() {
        DungeonState @object;
        // Builds the XP reward state through the factory by its static name and pushes it onto the
        // Dungeon.
        @object = @object = DungeonStateFactory.it().createObject(DungeonEventRewardXP.getNameStatic());
        Dungeon.it().pushState(@object);
    }

    public virtual void initialiseForDisplay() {
        // The button starts invisible and the frame count restarts, so each display begins the
        // fade-in sequence again.
        m_continueButton.alpha = 0f;
        m_frameCount = 0;
        CGRect frame = m_introTextPart1.frame;
        CGRect frame2 = m_introTextPart2.frame;
        UnityEngine.Vector2 vector;
        UnityEngine.Vector2 vector2;
        string localisedString;
        string text;
        NSMutableDictionary blackboardFolder;
        bool boolValue;
        bool boolValue2;
        bool boolValue3;
        int intValue;
        string localisedString18;
        CGRect frame3 = m_introTextPart1.frame;
        float x = frame3.origin.x;
        CGRect frame4 = m_introTextPart1.frame;
        float num = frame4.origin.y;
        CGRect frame5 = view.frame;
        // Pushes the first label one full view height lower, e.g. y 20 in a 600-high view becomes
        // 620.
        vector = new UnityEngine.Vector2(x, num + frame5.size.height);
        CGRect frame6 = m_introTextPart2.frame;
        float x2 = frame6.origin.x;
        float y = vector.y;
        CGRect frame7 = m_introTextPart1.frame;
        float num2 = y + frame7.size.height;
        CGRect frame8 = m_introTextPart2.frame;
        // The second label's y is the first label's new y plus the heights of both labels, e.g.
        // 620 + 300 + 100 = 1020.
        vector2 = new UnityEngine.Vector2(x2, num2 + frame8.size.height);
        frame.origin = vector;
        frame2.origin = vector2;
        m_introTextPart1.setFrame(frame);
        m_introTextPart2.setFrame(frame2);
        localisedString = Localisation.GetLocalisedString("GAME_VICTORY_TEXT_OPENING");
        text = Adventure.it().getAdventureHeader().getPartyName();
        localisedString += text;
        localisedString += "\n\n\n";
        // Each branch below reads one flag from the legacy events blackboard folder and appends
        // the matching localised sentence, separated by blank lines.
        blackboardFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_legacyEventsAvailable);
        boolValue = blackboardFolder.objectForKey("q07").boolValue();
        if (boolValue) {
            localisedString += Localisation.GetLocalisedString("GAME_CHOICE_NECROMANCER_LIE");
        } else {
            localisedString += Localisation.GetLocalisedString("GAME_CHOICE_NECROMANCER_TRUTH");
        }
        localisedString += "\n\n";
        boolValue2 = blackboardFolder.objectForKey("hunt_the_baker").boolValue();
        if (boolValue2) {
            localisedString += Localisation.GetLocalisedString("GAME_CHOICE_CHASE_BAKER");
        } else {
            localisedString += Localisation.GetLocalisedString("GAME_CHOICE_CHASE_TANNER");
        }
        localisedString += "\n\n";
        boolValue3 = blackboardFolder.objectForKey("averheim_destroy_nose").boolValue();
        if (boolValue3) {
            localisedString += Localisation.GetLocalisedString("GAME_CHOICE_BETRAY_UNDERWRITER");
        } else {
            localisedString += Localisation.GetLocalisedString("GAME_CHOICE_HONOUR_UNDERWRITER");
        }
        localisedString += "\n\n";
        // Zero and three pick the two extreme texts; any other count, including values outside 0
        // to 3, gets the partial text.
        intValue = blackboardFolder.objectForKey("b03_correct_answers").intValue();
        if (intValue == 0) {
            localisedString += Localisation.GetLocalisedString("GAME_CHOICE_B03_ALL_WRONG");
        } else if (intValue == 3) {
            localisedString += Localisation.GetLocalisedString("GAME_CHOICE_B03_ALL_CORRECT");
        } else {
            localisedString += Localisation.GetLocalisedString("GAME_CHOICE_B03_SOME_CORRECT");
        }
        m_introTextPart1.text = localisedString;
        // The second label opens with the party name, followed by the closing text.
        localisedString18 = text;
        localisedString18 += Localisation.GetLocalisedString("GAME_VICTORY_TEXT_CLOSING");
        m_introTextPart2.text = localisedString18;
        // From here on gameUpdate animates the labels and button.
        m_initialisedForDisplay = true;
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType) {
        // Returns this even when the base init returns null, but skips all setup in that case.
        if (base.initWithViewofType(view, theType) != null) {
            showAnimation = OverlayAnimation.eOverlayAnimationFade;
            hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            showAnimationDuration = 0.25f;
            hideAnimationDuration = 0.25f;
            OverlayGameVictoryScreen overlayGameVictoryScreen = this;
            CGRect bounds = m_coreView.bounds;
            float width = bounds.size.width;
            CGRect bounds2 = this.view.bounds;
            // Centres the view in the core view, e.g. a core width of 1024 and a view width of 800
            // give x = 112.
            float x = (width - bounds2.size.width) / 2f;
            CGRect bounds3 = m_coreView.bounds;
            float height = bounds3.size.height;
            CGRect bounds4 = this.view.bounds;
            overlayGameVictoryScreen.targetTransform = new UnityEngine.Vector2(x, (height - bounds4.size.height) / 2f);
            isPortrait = false;
            // Keeps gameUpdate idle until initialiseForDisplay runs.
            m_initialisedForDisplay = false;
        }
        return this;
    }

    public override void dealloc() {
        // Releases the button and both labels before the base dealloc.
        m_continueButton.release();
        m_introTextPart1.release();
        m_introTextPart2.release();
        base.dealloc();
    }

    public override void gameUpdate(float timeDelta) {
        base.gameUpdate(timeDelta);
        if (m_initialisedForDisplay) {
            UnityEngine.Vector2 center = view.center;
            m_frameCount++;
            // Alpha step per update, so a fade from 0 to 1 takes 30 updates; the step ignores
            // timeDelta.
            float num = 1f / 30f;
            // The continue button starts fading in on the sixth update after initialisation.
            if (m_frameCount > 5) {
                m_continueButton.alpha = m_continueButton.alpha + num;
            }
            // Once the second label's centre is at or above the view's centre, the first label
            // starts fading out.
            if (m_introTextPart2.center.y <= center.y) {
                m_introTextPart1.alpha = m_introTextPart1.alpha - num;
            }
            // Scrolling continues only while the first label is still visible, so it stops when
            // that fade reaches 0.
            if (m_introTextPart1.alpha > 0f) {
                CGRect frame = m_introTextPart1.frame;
                CGRect frame2 = m_introTextPart2.frame;
                UnityEngine.Vector2 origin;
                UnityEngine.Vector2 origin2;
                CGRect frame3 = m_introTextPart1.frame;
                float x = frame3.origin.x;
                CGRect frame4 = m_introTextPart1.frame;
                // Both labels rise one unit per update because their origin y is lowered by 1.
                origin = new UnityEngine.Vector2(x, frame4.origin.y - 1f);
                CGRect frame5 = m_introTextPart2.frame;
                float x2 = frame5.origin.x;
                CGRect frame6 = m_introTextPart2.frame;
                origin2 = new UnityEngine.Vector2(x2, frame6.origin.y - 1f);
                frame.origin = origin;
                frame2.origin = origin2;
                m_introTextPart1.setFrame(frame);
                m_introTextPart2.setFrame(frame2);
            }
        }
    }
}
