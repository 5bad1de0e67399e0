/*
 * Plays the opening intro. loadGameView moves two text labels one view height below their laid-out
 * positions, hides the continue button and requests an event chain. Each gameUpdate scrolls both
 * labels upward, fades the button in after a few frames and fades out the first label once the
 * second reaches the view centre. startFirstDungeon builds a single-player dungeon definition from
 * the party and the QuestFirstDungeon layout with a single intro state. It then swaps to the
 * dungeon view through a loading view.
 */
using UnityEngine;
using ELROREL;
using ExtensionMethods;

public class OpeningIntroController : GameViewController 
{
	private ELROREL.UILabel m_introTextPart1;
	private ELROREL.UILabel m_introTextPart2;
	private ELROREL.UIButton m_continueButton;
	
	// for counting frames
	private int m_frameCount;

	public OpeningIntroController ()
	{
		// plain construction, do all load calls in loadGameView
	}
	
	public virtual void startFirstDungeon()
	{
		// found Adventurer Initial Entry State so start first dungeon
		Party party = Adventure.it().getParty();
		
		NSMutableArray partyUnits = GlobalMembersDungeonHelper.createPartyUnitArray(party, ePlayerType.ePlayerLocal);	
		
		DungeonCreator dungeonCreator = new DungeonCreator();
		NSMutableDictionary dungeonDef = GlobalMembersDungeonHelper.createDungeonDictionary(partyUnits, eChoreographerType.eChoreographerSinglePlayer);
		// The layout comes from the creator class named QuestFirstDungeon.
		NSMutableDictionary layout = dungeonCreator.createDungeonWithCreatorClass("QuestFirstDungeon");
		
		dungeonDef.setObjectforKey(layout, "layout");
		NSMutableArray states = new NSMutableArray();
		NSMutableDictionary stateDef = new NSMutableDictionary();
		stateDef.setObjectforKey(DungeonStateIntro.getNameStatic(), "type");
		// The layout's event_intro is copied into the intro state only when the layout provides
		// one.
		NSArray eventIntro = (NSArray)layout.objectForKey("event_intro");
		if (eventIntro != null) {
			stateDef.setObjectforKey(eventIntro, "event_intro");
		}
		states.addObject(stateDef);
		
		dungeonDef.setObjectforKey(states, "states");
		
		GameViewOptions options = GameViewOptions.optionsWithName("DungeonController");
		options.objectVar = dungeonDef;
		    
		dungeonDef.release();
		    
		// Opens DungeonController with StandardLoadingController shown in between, passing the
		// dungeon definition through the options.
		GameViewInit swap = new GameViewInit("DungeonController", "StandardLoadingController", options);
		GameControl.it().swapGameView(swap, 0);
	}

	// destructor
	public override void dealloc() 
	{
		m_continueButton.release();
		
		m_introTextPart1.release();
		m_introTextPart2.release();
		
		base.dealloc();
	}
	
	public override void loadGameView()
	{
		// The button starts invisible and gameUpdate fades it in.
		m_continueButton.alpha = 0;
		
		m_frameCount = 0;
		
		// hack: for some reason event overlay doesn't get loaded so force a load here
		OverlayManager.it().queueOverlayLoadImmediate(OverlayComponentType.eOverlayEvent);
		
		CGRect textRect1 = m_introTextPart1.frame;
		CGRect textRect2 = m_introTextPart2.frame;
		Vector2 startLeftPoint, startRightPoint;
		startLeftPoint = new Vector2(m_introTextPart1.frame.origin.x, m_introTextPart1.frame.origin.y + view.frame.size.height);
		// Part two is stacked below part one, offset by part one's height plus its own. With a
		// view height of 768, part one at y 100 with height 200 and part two of height 150, the
		// labels start at y 868 and 1218.
		startRightPoint = new Vector2(m_introTextPart2.frame.origin.x, startLeftPoint.y + m_introTextPart1.frame.size.height
			+ m_introTextPart2.frame.size.height);
		textRect1.origin = startLeftPoint;
		textRect2.origin = startRightPoint;

		m_introTextPart1.setFrame(textRect1);
		m_introTextPart2.setFrame(textRect2);

		EventManager.it().requestEventChain(323);
		
		GameControl.it().onGameViewFinishedLoad();
	}
	
	// update
	public override void gameUpdate(float timeDelta) 
	{
		base.gameUpdate(timeDelta);
		
		// helper values
		Vector2 center = view.center;
	
		// fade in parts
		m_frameCount++;
		
		// Fixed alpha step of about 0.033 per frame, so a full fade takes 30 frames regardless of
		// frame time.
		float fadeTime = 0.1f / 3.0f;
		// The counter is incremented first, so the button begins fading on the sixth frame.
		if (m_frameCount > 5) {
			m_continueButton.alpha += fadeTime;
		}
		
		// fade out part1
		if (m_introTextPart2.center.y <= center.y) {
			m_introTextPart1.alpha -= fadeTime;
		}
		
		// if the text is visible then move it up
		if (m_introTextPart1.alpha > 0) {
			float distance = timeDelta * 30.0f;
			            
			CGRect textRect1 = m_introTextPart1.frame;
			CGRect textRect2 = m_introTextPart2.frame;
			            
			Vector2 leftPoint, rightPoint;
			leftPoint = new Vector2(m_introTextPart1.frame.origin.x, m_introTextPart1.frame.origin.y - distance);
			rightPoint = new Vector2(m_introTextPart2.frame.origin.x, m_introTextPart2.frame.origin.y - distance);
			textRect1.origin = leftPoint;
			textRect2.origin = rightPoint;
			           
			m_introTextPart1.setFrame(textRect1);
			m_introTextPart2.setFrame(textRect2);
		}
	}
}
