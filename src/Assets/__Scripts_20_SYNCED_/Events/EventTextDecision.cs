/*
 * Implements a decision event that shows a header, a scrolling body, action text and up to three
 * choice buttons, and then chains to whichever event the chosen button names. The static registrar
 * wires the event name to three factories: an editor schema builder, a converter from SQL rows to
 * game dictionaries, and create, which builds the event and then configures its view. setupView
 * reads the converted dictionary, picks a button layout and stores each slot's event ID and
 * optional goto dictionary in parallel arrays. onViewEvent later indexes those arrays by the
 * tapped button's tag, so setupView must run before any view event arrives. gameUpdate accumulates
 * reading time between onEventBegin and the button press.
 */
using UnityEngine;

/// <summary>
/// Keeps per-slot button targets and reading statistics, filled by setupView and consumed by
/// onViewEvent.
/// </summary>
public class EventTextDecision : IEventWithView
{
	/// <summary>
	/// Number of button slots read in setupView and the length of both per-slot arrays, so any
	/// button_tag outside 0 to 2 cannot be used.
	/// </summary>
	private const int kNumButtons = 3;
	
	/// <summary>
	/// Seconds accumulated by gameUpdate since onEventBegin reset it, bucketed by timeTakenGrouping
	/// when a button is pressed.
	/// </summary>
	private float m_timeTaken;
	/// <summary>
	/// Character count of the localised body before alias replacement, set in setupView and
	/// bucketed by bodyLengthGrouping.
	/// </summary>
	private int m_bodyLength;
	/// <summary>
	/// Event ID for each button slot, set to 0 for slots whose button is hidden; onViewEvent falls
	/// back to it when the slot has no goto dictionary.
	/// </summary>
	private int[] m_eventID = new int[kNumButtons];
	/// <summary>
	/// Optional goto dictionary for each slot; a non-null entry takes precedence over the slot's
	/// event ID in onViewEvent, and Dispose releases each entry.
	/// </summary>
	private NSMutableDictionary[] m_eventDictionaries = new NSMutableDictionary[kNumButtons];
	
    /// <summary>
    /// Passes the dictionary to the base and starts every slot with no goto dictionary; view setup
    /// is done separately by create.
    /// </summary>
    public EventTextDecision(NSMutableDictionary dict)
        :base(dict)
    {
		for (int ii = 0; ii < kNumButtons; ++ii)
		{
			m_eventDictionaries[ii] = null;
		}
    }
	
    /// <summary>
    /// Created during static initialisation, binding the event name to the factory, the editor
    /// schema and the SQL converter defined below.
    /// </summary>
    private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), create, getEditorExportDictionary,
                                                                     convertSQLDictionaryToGameDictionary);
	/// <summary>
	/// Builds the editor schema: a name plus required and optional maps, each holding field
	/// descriptors with a display name, tooltip, SQL type, parameter index and an empty sql entry.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");
		
		// The counter is never reset between sections, so every field in either map has a unique
		// key and pindex, running 0 to 3 for required fields and 4 to 18 for optional ones.
		int item_count = 0; //So We Can Easily Add More Required & Optional Properties
        // Required fields are text header, main body, and the text and event of button 1.
        NSMutableDictionary required = new NSMutableDictionary();
        {
            NSMutableDictionary text_header = new NSMutableDictionary();
            {
                text_header.setObjectforKey("Text Header", "name");
                text_header.setObjectforKey("Bold title of the event", "tooltip");
                // The SQL type tells the editor what kind of value the field holds; button events
                // use eSQL_IEvent, images eSQL_ImageId and gold costs eSQL_Numeric.
                text_header.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_String), "type");
                // The pindex and the map key carry the same number, so the first field gets pindex
                // 0 under key "0".
                text_header.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                text_header.setObjectforKey(string.Empty, "sql");
            }
            // The key is the counter as a string, which gives the required map the keys "0" to
            // "3".
            required.setObjectforKey(text_header, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
            NSMutableDictionary text_body = new NSMutableDictionary();
            {
                text_body.setObjectforKey("Main Text Body", "name");
                text_body.setObjectforKey("The main body of the text", "tooltip");
                text_body.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_String), "type");
                text_body.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                text_body.setObjectforKey(string.Empty, "sql");
            }
            required.setObjectforKey(text_body, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
            NSMutableDictionary button_text_1 = new NSMutableDictionary();
            {
                button_text_1.setObjectforKey("Button 1 Text", "name");
                button_text_1.setObjectforKey("Text that goes on the button label", "tooltip");
                button_text_1.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_String), "type");
                button_text_1.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_text_1.setObjectforKey(string.Empty, "sql");
            }
            required.setObjectforKey(button_text_1, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
			NSMutableDictionary button_event_1 = new NSMutableDictionary();
            {
                button_event_1.setObjectforKey("Button 1 Event", "name");
                button_event_1.setObjectforKey("What event does button 1 trigger?", "tooltip");
                button_event_1.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_IEvent), "type");
                button_event_1.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_event_1.setObjectforKey(string.Empty, "sql");
            }
            required.setObjectforKey(button_event_1, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
        }
        // The required map is stored under "required" before the counter moves on into the
        // optional fields.
        dict.setObjectforKey(required, "required");
        
        // Optional fields begin at key "4", continuing the counter left by the required section.
        NSMutableDictionary optional = new NSMutableDictionary();
        {
            // Optional field order matters: convertSQLDictionaryToGameDictionary reads SQL
            // parameters in the same sequence, so inserting or reordering a field here has to be
            // mirrored there.
            NSMutableDictionary background_image = new NSMutableDictionary();
            {
                background_image.setObjectforKey("Background Image", "name");
                background_image.setObjectforKey("The image ID that sits on the view", "tooltip");
                background_image.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_ImageId), "type");
                background_image.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                background_image.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(background_image, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
			NSMutableDictionary button_text_2 = new NSMutableDictionary();
            {
                button_text_2.setObjectforKey("Button 2 Text", "name");
                button_text_2.setObjectforKey("Text that goes on the button label", "tooltip");
                button_text_2.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_String), "type");
                button_text_2.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_text_2.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(button_text_2, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
			NSMutableDictionary button_event_2 = new NSMutableDictionary();
            {
                button_event_2.setObjectforKey("Button 2 Event", "name");
                button_event_2.setObjectforKey("What event does button 2 trigger?", "tooltip");
                button_event_2.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_IEvent), "type");
                button_event_2.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_event_2.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(button_event_2, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
			NSMutableDictionary button_text_3 = new NSMutableDictionary();
            {
                button_text_3.setObjectforKey("Button 3 Text", "name");
                button_text_3.setObjectforKey("Text that goes on the button label", "tooltip");
                button_text_3.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_String), "type");
                button_text_3.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_text_3.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(button_text_3, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
            NSMutableDictionary button_event_3 = new NSMutableDictionary();
            {
                button_event_3.setObjectforKey("Button 3 Event", "name");
                button_event_3.setObjectforKey("What event does button 3 trigger?", "tooltip");
                button_event_3.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_IEvent), "type");
                button_event_3.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_event_3.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(button_event_3, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
            // Button 4's text and event occupy pindex 9 and 10.
            NSMutableDictionary button_text_4 = new NSMutableDictionary();
            {
                button_text_4.setObjectforKey("Button 4 Text", "name");
                button_text_4.setObjectforKey("Text that goes on the button label", "tooltip");
                button_text_4.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_String), "type");
                button_text_4.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_text_4.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(button_text_4, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
            NSMutableDictionary button_event_4 = new NSMutableDictionary();
            {
                button_event_4.setObjectforKey("Button 4 Event", "name");
                button_event_4.setObjectforKey("What event does button 4 trigger?", "tooltip");
                button_event_4.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_IEvent), "type");
                button_event_4.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_event_4.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(button_event_4, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
            // Extra body paragraphs take pindex 11 and 12; the paragraph break image takes 13 and
            // the action text 14.
            NSMutableDictionary text_body_2 = new NSMutableDictionary();
            {
                text_body_2.setObjectforKey("Text Body 2", "name");
                text_body_2.setObjectforKey("The second paragrah of the text", "tooltip");
                text_body_2.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_String), "type");
                text_body_2.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                text_body_2.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(text_body_2, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
            NSMutableDictionary text_body_3 = new NSMutableDictionary();
            {
                text_body_3.setObjectforKey("Text Body 3", "name");
                text_body_3.setObjectforKey("The third paragrah of the text", "tooltip");
                text_body_3.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_String), "type");
                text_body_3.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                text_body_3.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(text_body_3, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
			NSMutableDictionary paragraph_break = new NSMutableDictionary();
            {
                paragraph_break.setObjectforKey("Paragrah Break", "name");
                paragraph_break.setObjectforKey("Image used between paragraph breaks", "tooltip");
                paragraph_break.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_ImageId), "type");
                paragraph_break.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                paragraph_break.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(paragraph_break, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
			NSMutableDictionary action_text = new NSMutableDictionary();
            {
                action_text.setObjectforKey("Action Text", "name");
                action_text.setObjectforKey("Bold Highlighted Action Text", "tooltip");
                action_text.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_String), "type");
                action_text.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                action_text.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(action_text, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
			// The four gold costs take the last indices, 15 to 18, and are numeric rather than
			// string fields.
			NSMutableDictionary button_gold_1 = new NSMutableDictionary();
            {
                button_gold_1.setObjectforKey("Gold Cost 1", "name");
                button_gold_1.setObjectforKey("How much gold is required for this option 1?", "tooltip");
                button_gold_1.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_Numeric), "type");
                button_gold_1.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_gold_1.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(button_gold_1, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
			NSMutableDictionary button_gold_2 = new NSMutableDictionary();
            {
                button_gold_2.setObjectforKey("Gold Cost 2", "name");
                button_gold_2.setObjectforKey("How much gold is required for this option 2?", "tooltip");
                button_gold_2.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_Numeric), "type");
                button_gold_2.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_gold_2.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(button_gold_2, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
			NSMutableDictionary button_gold_3 = new NSMutableDictionary();
            {
                button_gold_3.setObjectforKey("Gold Cost 3", "name");
                button_gold_3.setObjectforKey("How much gold is required for this option 3?", "tooltip");
                button_gold_3.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_Numeric), "type");
                button_gold_3.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_gold_3.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(button_gold_3, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
			
			NSMutableDictionary button_gold_4 = new NSMutableDictionary();
            {
                button_gold_4.setObjectforKey("Gold Cost 4", "name");
                button_gold_4.setObjectforKey("How much gold is required for this option 4?", "tooltip");
                button_gold_4.setObjectforKey(NSNumber.numberWithInt((int)sql_type.eSQL_Numeric), "type");
                button_gold_4.setObjectforKey(NSNumber.numberWithInt(item_count), "pindex");
                button_gold_4.setObjectforKey(string.Empty, "sql");
            }
            optional.setObjectforKey(button_gold_4, NSNumber.numberWithInt(item_count).stringValue());
			item_count++;
        }
        dict.setObjectforKey(optional, "optional");
		
        return dict;
    }

    /// <summary>
    /// Maps a SQL row with columns p1 to p19 onto named game keys, in the same order as the editor
    /// schema, so schema pindex k is read from column p(k+1). Required fields are copied only when
    /// present, while optional fields always get a value, with a default substituted when missing
    /// or empty.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary game = new NSMutableDictionary();

        // The row id and the type column named by typeIdentifier are copied only when present, so
        // the result may lack "id" or "type".
        object refID = sql.objectForKey("id");
        if (refID != null)
        {
            game.setObjectforKey(refID, "id");
        }
        object t = sql.objectForKey(typeIdentifier);
        if (t != null)
        {
            game.setObjectforKey(t, "type");
        }

        // Starts at 1 while the schema's pindex starts at 0, giving the offset of one between
        // schema index and column number.
        int item_count = 1;
        
        // The column key is built from "p" and the counter; required fields that are absent are
        // simply left out of the game dictionary rather than defaulted.
        NSObject text_header = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (text_header != null)
        {
            game.setObjectforKey(text_header, "text_header");
        }
        item_count++;
        
        NSObject text_body = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (text_body != null)
        {
            game.setObjectforKey(text_body, "text_body");
        }
        item_count++;

        // First button with Text and Event
        NSObject button_text_1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        // Button 1 reads the third and fourth columns; later steps rely on the counter being
        // bumped after each read, including reads that find nothing.
        if (button_text_1 != null)
        {
            game.setObjectforKey(button_text_1, "button_text_1");
        }
        item_count++;
        
        NSObject button_event_1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (button_event_1 != null)
        {
            game.setObjectforKey(button_event_1, "button_event_1");
        }
        item_count++;

        // Optional Part

        NSObject background_image = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        // A field counts as missing when absent or when it holds an empty string; a non-empty
        // string or a number is kept unchanged.
        if (background_image == null || (background_image.GetObject().GetType().Equals(typeof(string)) && background_image.GetObject().Equals(string.Empty)))
        {
        	// Image, event and gold fields default to the number 0, so the game dictionary always
        	// has a numeric value for them.
        	background_image = (NSObject)NSNumber.numberWithFloat(0);
        }
        game.setObjectforKey(background_image, "background_image");
        item_count++;

        // Second button with Text and Event
        NSObject button_text_2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (button_text_2 == null || (button_text_2.GetObject().GetType().Equals(typeof(string)) && button_text_2.GetObject().Equals(string.Empty)))
        {
        	// Text fields default to an empty string, which setupView treats as no button for that
        	// slot.
        	button_text_2 = new NSObject(string.Empty);
        }
        game.setObjectforKey(button_text_2, "button_text_2");
        item_count++;
        
        NSObject button_event_2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        // Because events default to 0 rather than being omitted, button slots 2 and 3 in a
        // converted dictionary always have a non-null event, and only the button text decides
        // whether they show.
        if (button_event_2 == null || (button_event_2.GetObject().GetType().Equals(typeof(string)) && button_event_2.GetObject().Equals(string.Empty)))
        {
        	button_event_2 = (NSObject)NSNumber.numberWithFloat(0);
        }
        game.setObjectforKey(button_event_2, "button_event_2");
        item_count++;
        
        // Third Button with Text and Event
        NSObject button_text_3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (button_text_3 == null || (button_text_3.GetObject().GetType().Equals(typeof(string)) && button_text_3.GetObject().Equals(string.Empty)))
        {
        	button_text_3 = new NSObject(string.Empty);
        }
        game.setObjectforKey(button_text_3, "button_text_3");
        item_count++;
        
        NSObject button_event_3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (button_event_3 == null || (button_event_3.GetObject().GetType().Equals(typeof(string)) && button_event_3.GetObject().Equals(string.Empty)))
        {
        	button_event_3 = (NSObject)NSNumber.numberWithFloat(0);
        }
        game.setObjectforKey(button_event_3, "button_event_3");
        item_count++;
        
        // Fourth Button with Text and Event
        NSObject button_text_4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (button_text_4 == null || (button_text_4.GetObject().GetType().Equals(typeof(string)) && button_text_4.GetObject().Equals(string.Empty)))
        {
        	button_text_4 = new NSObject(string.Empty);
        }
        game.setObjectforKey(button_text_4, "button_text_4");
        item_count++;
        
        NSObject button_event_4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (button_event_4 == null || (button_event_4.GetObject().GetType().Equals(typeof(string)) && button_event_4.GetObject().Equals(string.Empty)))
        {
        	button_event_4 = (NSObject)NSNumber.numberWithFloat(0);
        }
        game.setObjectforKey(button_event_4, "button_event_4");
        item_count++;
        
        // Optional text body second and third paragraph
        NSObject text_body_2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        // Body paragraphs 2 and 3 come from columns p12 and p13, matching schema pindex 11 and 12.
        if (text_body_2 == null || (text_body_2.GetObject().GetType().Equals(typeof(string)) && text_body_2.GetObject().Equals(string.Empty)))
        {
        	text_body_2 = new NSObject(string.Empty);
        }
        game.setObjectforKey(text_body_2, "text_body_2");
        item_count++;

        NSObject text_body_3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (text_body_3 == null || (text_body_3.GetObject().GetType().Equals(typeof(string)) && text_body_3.GetObject().Equals(string.Empty)))
        {
        	text_body_3 = new NSObject(string.Empty);
        }
        game.setObjectforKey(text_body_3, "text_body_3");
        item_count++;

        // Optional image between paragraph breaks
        NSObject paragraph_break = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        // The paragraph break image and the action text come from columns p14 and p15.
        if (paragraph_break == null || (paragraph_break.GetObject().GetType().Equals(typeof(string)) && paragraph_break.GetObject().Equals(string.Empty)))
        {
        	paragraph_break = (NSObject)NSNumber.numberWithFloat(0);
        }
        
        game.setObjectforKey(paragraph_break, "paragraph_break");
        item_count++;
        
        // Optional action text at the bottom of the screen
        NSObject action_text = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (action_text == null || (action_text.GetObject().GetType().Equals(typeof(string)) && action_text.GetObject().Equals(string.Empty)))
        {
        	action_text = new NSObject(string.Empty);
        }
        
        game.setObjectforKey(action_text, "action_text");
        item_count++;
        
        // Gold costs 1 to 4 come from columns p16 to p19 and default to 0 when missing or empty.
        NSObject button_gold_1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (button_gold_1 == null || (button_gold_1.GetObject().GetType().Equals(typeof(string)) && button_gold_1.GetObject().Equals(string.Empty)))
        {
        	button_gold_1 = (NSObject)NSNumber.numberWithFloat(0);
        }
        
        game.setObjectforKey(button_gold_1, "button_gold_1");
        item_count++;
        
        NSObject button_gold_2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (button_gold_2 == null || (button_gold_2.GetObject().GetType().Equals(typeof(string)) && button_gold_2.GetObject().Equals(string.Empty)))
        {
        	button_gold_2 = (NSObject)NSNumber.numberWithFloat(0);
        }
        
        game.setObjectforKey(button_gold_2, "button_gold_2");
        item_count++;
        
        NSObject button_gold_3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (button_gold_3 == null || (button_gold_3.GetObject().GetType().Equals(typeof(string)) && button_gold_3.GetObject().Equals(string.Empty)))
        {
        	button_gold_3 = (NSObject)NSNumber.numberWithFloat(0);
        }
        
        game.setObjectforKey(button_gold_3, "button_gold_3");
        item_count++;
        
        NSObject button_gold_4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", item_count));
        if (button_gold_4 == null || (button_gold_4.GetObject().GetType().Equals(typeof(string)) && button_gold_4.GetObject().Equals(string.Empty)))
        {
        	button_gold_4 = (NSObject)NSNumber.numberWithFloat(0);
        }
        
        game.setObjectforKey(button_gold_4, "button_gold_4");
        item_count++;

        // The returned dictionary is a fresh map; values are placed into it as read, without
        // conversion beyond the defaults above.
        return game;
    }
	
	/// <summary>
	/// Factory used by the registrar: constructs the event and then configures its view from the
	/// same dictionary, so the returned event already has its button targets filled in.
	/// </summary>
	public static IEvent create(NSMutableDictionary dict)
	{
		IEventWithView t = (IEventWithView)new EventTextDecision(dict);
		t.setupView(dict);
		return t;
	}
	
	/// <summary>
	/// Identifier used both for registration and for respondsToIEvent matching.
	/// </summary>
	public static string getNameStatic()
	{
		return "gen_text_decision";
	}
	
	public override string getNameIEvent()
	{
		return getNameStatic();
	}
	
	/// <summary>
	/// Matches this event's own name first and defers every other type name to the base class's
	/// check.
	/// </summary>
	public override bool respondsToIEvent(string typeName)
	{
		if (typeName.Equals(getNameStatic()))
		{
			return true;
		}
		else
		{
			return base.IEventRespondsToIEvent(typeName);
		}
	}
	
	/// <summary>
	/// Releases each slot's goto dictionary before the base is disposed, including slots that were
	/// never set.
	/// </summary>
	public override void Dispose()
	{
		for (int ii = 0; ii < kNumButtons; ++ii)
		{
			ExtensionMethods.Extensions.release(m_eventDictionaries[ii]);
		}
		base.Dispose();
	}
	
	/// <summary>
	/// Fills the view from a game dictionary, chooses between the standard and two-button layouts,
	/// and records each slot's event ID and goto dictionary for onViewEvent.
	/// </summary>
	public override void setupView(NSMutableDictionary dictionary)
	{
		// Runs before the cast of m_view below; the cast throws if the view is not an
		// EventViewStandardTextDecision.
		base.setupView(dictionary);
		
		//Cast The View So We Can Access Its Properties
		EventViewStandardTextDecision theView = (EventViewStandardTextDecision)m_view;
		
		//Configure Text
		string headerText = Localisation.GetLocalisedString((string)dictionary.objectForKey("text_header"));
		// Header, body and action text are looked up as localisation keys and cast to string.
		string bodyText = Localisation.GetLocalisedString((string)dictionary.objectForKey("text_body"));
		string actionText = Localisation.GetLocalisedString((string)dictionary.objectForKey("action_text"));
		// The length is taken after localisation but before alias replacement, so aliases do not
		// affect the length bucket used in metrics.
		m_bodyLength = bodyText.Length;
		
		//Set Text
		theView.m_header.text = AliasManager.it().replaceAliases(headerText);
		// Alias replacement is applied to each localised string just before it is shown.
		theView.m_body.text = AliasManager.it().replaceAliases(bodyText);
		theView.m_action.text = AliasManager.it().replaceAliases(actionText);
		
		((OverlayEvent)OverlayManager.it().getComponent(OverlayComponentType.eOverlayEvent)).ShowCallback = delegate { 
			// Runs when the event overlay is shown, scrolling the body back to the top and
			// refreshing the Unity scrollbars only when a Unity scroll view exists.
			theView.m_bodyScrollView.contentOffset = Vector2.zero;
			if (theView.m_bodyScrollView.unityScrollView != null)
			{
				theView.m_bodyScrollView.unityScrollView.UpdateScrollbars();
			}
		};
		// Resets the body text's own offset now, independently of the show callback.
		theView.m_body.contentOffset = new Vector2(0, 0);
		
		//Configure Buttons (First Set Titles, Then Work Out What Buttons to Display)
		string[] textKeys = {"button_text_1", "button_text_2", "button_text_3"};
		// The three key arrays are parallel: index i names the text, event and goto dictionary of
		// slot i; keys for a fourth button are not read here.
		string[] eventKeys = {"button_event_1", "button_event_2", "button_event_3"};
		string[] gotoKeys = {"button_event_dictionary_1", "button_event_dictionary_2", "button_event_dictionary_3"};
		int numButtons = 0; //How Many Buttons We Should Actually Display
		int lastButton = -1; //Highest Slot That Has A Button
		// First pass only counts valid slots and finds the highest one, so the layout can be
		// chosen before any button is touched.
		for (int ii = 0; ii < kNumButtons; ++ii)
		{
			string buttonTextId = (string)dictionary.objectForKey(textKeys[ii]);
			DictionaryValueItem buttonEventId = dictionary.objectForKey(eventKeys[ii]);
			// A slot is valid when its text is non-empty and its event value is present; the goto
			// dictionary is not required.
			if (buttonTextId != null && !(buttonTextId.Equals(string.Empty)) && buttonEventId != null)
			{
				++numButtons;
				lastButton = ii;
			}
		}
		NSArray<ELROREL.UIButton> buttonsToDisplay = null;
		NSArray<ELROREL.UIButton> buttonsToHide = null;
		// The two-button layout is used only when slots 0 and 1 are the valid ones; for example
		// slots 0 and 2 give numButtons 2 but lastButton 2, so the standard layout shows with slot
		// 1 hidden.
		if (numButtons == 2 && lastButton == 1)
		{
			buttonsToDisplay = theView.m_buttonsTwo;
			buttonsToHide = theView.m_buttons;
		}
		else
		{
			buttonsToDisplay = theView.m_buttons;
			buttonsToHide = theView.m_buttonsTwo;
		}
		
		// Every button in the unused layout is blanked, disabled and made fully transparent.
		foreach (ELROREL.UIButton button in buttonsToHide)
		{
			button.setTitleforState(string.Empty, UIControlState.Normal);
			button.setTitleforState(string.Empty, UIControlState.Highlighted);
			button.enabled = false;
			button.alpha = 0.0f;
		}
		
		// Buttons in the chosen layout are matched to slots by position, so the first button is
		// slot 0 and the second slot 1.
		int index = 0;
		foreach (ELROREL.UIButton button in buttonsToDisplay)
		{
			// Keeps the slot index inside the three-slot arrays; any button beyond the third maps
			// to slot 2 again.
			if (index == kNumButtons)
			{
				index = 2;
			}
			string textKey = textKeys[index];
			string buttonText = (string)dictionary.objectForKey(textKey);
			
			string eventKey = eventKeys[index];
			DictionaryValueItem buttonEventId = dictionary.objectForKey(eventKey);
			
			string gotoKey = gotoKeys[index];
			NSMutableDictionary buttonEvent = (NSMutableDictionary)dictionary.objectForKey(gotoKey);
			
			if (buttonText == null || buttonText.Equals(string.Empty) || buttonEventId == null) //We Cancel If There Is No Eventid or Text For The Button
			{
				button.setTitleforState(string.Empty, UIControlState.Normal);
				button.setTitleforState(string.Empty, UIControlState.Highlighted);
				button.alpha = 0.0f;
				button.enabled = false;
				// Hidden slots keep whatever goto dictionary they already held.
				m_eventID[index] = 0; //Can't Have An Event if the button is not really there
				index += 1;
			}
			else //Otherwise Show Button!
			{
				//Localise!
				button.setTitleforState(AliasManager.it().replaceAliases(Localisation.GetLocalisedString(buttonText)), UIControlState.Normal);
				// The same localised and aliased title is set for both normal and highlighted
				// states so the label does not change when pressed.
				button.setTitleforState(AliasManager.it().replaceAliases(Localisation.GetLocalisedString(buttonText)), UIControlState.Highlighted);
				button.alpha = 1.0f;
				button.enabled = true;
				// The event value is stored as an integer; with converted dictionaries an unset
				// optional event arrives as 0.
				m_eventID[index] = buttonEventId.intValue();
				// May store null when the dictionary has no goto entry for this slot, which makes
				// onViewEvent use the event ID instead.
				m_eventDictionaries[index] = buttonEvent;
				index += 1;
			}
		}
		
		// Stores the count of valid slots from the first pass, not the number of buttons in the
		// chosen layout array.
		theView.m_numButtons = numButtons;
	}
	
	/// <summary>
	/// Clears the reading timer before base start-up so the measured time covers only this showing
	/// of the event.
	/// </summary>
	public override void onEventBegin()
	{
		m_timeTaken = 0.0f;
		base.onEventBegin();
	}
	
	/// <summary>
	/// Handles a button press: chains to the slot's goto dictionary or event ID, builds the
	/// reading-time metrics and then asks for this event to finish.
	/// </summary>
	public override void onViewEvent(NSMutableDictionary dictionary)
	{
		// The tag is used directly as a slot index, so it must be 0, 1 or 2 or the array lookups
		// throw.
		int buttonTag = dictionary.objectForKey("button_tag").intValue();
		int eventID = m_eventID[buttonTag];
		NSMutableDictionary goToEvent = m_eventDictionaries[buttonTag];
		// A goto dictionary wins over the numeric event ID; a hidden slot would chain event 0 if
		// its tag ever arrived.
		if ((object)goToEvent != null)
		{
			addEventToChain(goToEvent);
		}
		else
		{
			addEventToChain(eventID);
		}
		
		// Both groupings read state collected earlier: m_timeTaken from gameUpdate and
		// m_bodyLength from setupView.
		string timeTakenGroup = timeTakenGrouping();
		string bodyLengthGroup = bodyLengthGrouping();
		
		// Combines the body-length and time buckets into one string under "Read Time Breakdown";
		// the trailing null ends the object and key list.
		NSDictionary metrics = NSDictionary.dictionaryWithObjectsAndKeys(NSString.stringWithFormat("Body Length % : Time Taken %", bodyLengthGroup, timeTakenGroup), "Read Time Breakdown", null);
		
		// Requested only after the next event has been added to the chain.
		requestFinishEvent();
	}
	
	public override void gameUpdate(float timeStep)
	{
		base.gameUpdate(timeStep);
		// Time is added after the base update, so the timer counts every step from onEventBegin
		// until the button press.
		m_timeTaken += timeStep;
	}
	
	//Make groupings off time spent and text length
	private string timeTakenGrouping()
	{
		// Buckets include their lower bound: 4.9 seconds gives "0-5 seconds", 5.0 gives "5-15
		// seconds" and 60.0 gives "60+ seconds".
		if (m_timeTaken < 5.0f)
		{
			return "0-5 seconds";
		}
		else if (m_timeTaken < 15.0f)
		{
			return "5-15 seconds";
		}
		else if (m_timeTaken < 30.0f)
		{
			return "15-30 seconds";
		}
		else if (m_timeTaken < 60.0f)
		{
			return "30-60 seconds";
		}
		else
		{
			return "60+ seconds";
		}
	}
	
	private string bodyLengthGrouping()
	{
		// Buckets include their upper bound: 200 characters gives "0-200", 201 gives "200-400",
		// 1000 gives "800-1000" and 1001 gives "1000+".
		if (m_bodyLength > 1000)
		{
			return "1000+";
		}
		else if (m_bodyLength > 800)
		{
			return "800-1000";
		}
		else if (m_bodyLength > 600)
		{
			return "600-800";
		}
		else if (m_bodyLength > 400)
		{
			return "400-600";
		}
		else if (m_bodyLength > 200)
		{
			return "200-400";
		}
		else
		{
			return "0-200";
		}
		
	}
	
}
