/*
 * Provides list and dictionary types with selector-style method names over .NET collections, plus
 * string and object conversion extensions. NSDictionary maps string keys to DictionaryValueItem
 * wrappers, and NSArray and NSMutableArray extend List. Both read and write one XML shape: a plist
 * root holding one dict or array, whose children are either key and value element pairs or a run
 * of typed value elements. ParseValue reads that format and writeElement writes it, so a tag added
 * to one needs a matching case in the other. NSBundle turns a UI prefab's children named view into
 * view objects and moves them under UICoreView.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;
using System.Globalization;



#region CLASS NAKED METHODS
namespace ExtensionMethods{
	public static class Extensions {
		
		public static void release(this string str){}
		public static void release(this NSDictionary dict){}
		
		/// <summary>
		/// Returns the receiver unchanged, so o.pointerValue() is o for any type that has no
		/// pointerValue member of its own, because instance members win over extension methods.
		/// </summary>
		public static object pointerValue(this object o) { return o; }
		
		
		/// <summary>
		/// Returns 0 for null, empty, unparsable or out-of-range text instead of throwing: "42"
		/// gives 42, while "4.2", "abc" and "3000000000" give 0. Overloads are picked by static
		/// type, so a string held in an object variable goes to the object overload below, which
		/// throws on bad text.
		/// </summary>
		public static int intValue(this string str){
			if(String.IsNullOrEmpty(str))
				return 0;
			
			int i;
			if(Int32.TryParse(str,out i))
				return i;
			else
				return 0;
		}
		
		
		/// <summary>
		/// Turns a comma into a dot before parsing with the invariant culture, so "3,5" and "3.5"
		/// both give 3.5 whatever the device locale. A null receiver fails on Replace.
		/// </summary>
		public static float floatValue(this string str){return Convert.ToSingle(str.Replace(",","."),CultureInfo.InvariantCulture); }
		/// <summary>
		/// Convert.ToInt32 returns 0 for null, rounds ties to even (2.5 gives 2, 3.5 gives 4), and
		/// parses strings with the current culture.
		/// </summary>
		public static int intValue(this object o){ return Convert.ToInt32(o); }
		/// <summary>
		/// Strings get the same comma-to-dot handling as the string overload. Anything else,
		/// including null, which gives 0, goes through Convert.ToSingle.
		/// </summary>
		public static float floatValue(this object o){ 

			if(o is string)
				return Convert.ToSingle((o as string).Replace(",","."),CultureInfo.InvariantCulture); 
			else
				return (float)Convert.ToSingle(o); 

		}
		
		/// <summary>
		/// Convert.ToString gives an empty string for null, not null.
		/// </summary>
		public static string stringValue(this object o){ return Convert.ToString(o); }
		/// <summary>
		/// Encodes to UTF-8 and decodes back, so well-formed text comes back equal to stringValue.
		/// An unpaired surrogate comes back as U+FFFD.
		/// </summary>
		public static string UTF8String(this object o){
			byte[] bytes = Encoding.UTF8.GetBytes(o.stringValue());
			return Encoding.UTF8.GetString(bytes);
		}
		
		/// <summary>
		/// Empty pieces are kept: "a,,b" split on "," gives "a", "" and "b".
		/// </summary>
		public static NSArray componentsSeparatedByString(this string str, string separator)
		{
			return new NSArray(str.Split(new string[]{separator},StringSplitOptions.None));
		}



	}
}

#endregion

#region CORE CONVERTED CLASSES
//------- CORE CLASSES ------------------------------------------------------------ding
public class MathsUtils {

	public MathsUtils() {
	}
	
	/// <summary>
	/// TRS with identity rotation and unit scale leaves the upper 3x3 block as identity, so only
	/// (x, y, z) is set, in the last column.
	/// </summary>
	public static Matrix4x4 Matrix4x4MakeTranslation( float x, float y, float z ) {
		return Matrix4x4.TRS( new Vector3(x,y,z), Quaternion.identity, Vector3.one );
	}
	
	public static Quaternion QuaternionFromMatrix( Matrix4x4 m ) {
		// Adapted from: http://www.euclideanspace.com/maths/geometry/rotations/conversions/matrixToQuaternion/index.htm
		Quaternion q = new Quaternion();
		// Each magnitude comes from a sum of the diagonal. Max(0, ...) stops rounding error from
		// putting a negative number under the square root. The 3x3 block is taken as a pure
		// rotation, since scale would change the diagonal.
		q.w = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] + m[1,1] + m[2,2] ) ) / 2; 
		q.x = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] - m[1,1] - m[2,2] ) ) / 2; 
		q.y = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] + m[1,1] - m[2,2] ) ) / 2; 
		q.z = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] - m[1,1] + m[2,2] ) ) / 2; 
		// Signs come from the off-diagonal differences, with w kept positive. Mathf.Sign returns 1
		// for zero, so a zero component stays zero. For 90 degrees about z, m[0,0]=m[1,1]=0,
		// m[2,2]=1, m[1,0]=1 and m[0,1]=-1 give w=z=0.707 and x=y=0.
		q.x *= Mathf.Sign( q.x * ( m[2,1] - m[1,2] ) );
		q.y *= Mathf.Sign( q.y * ( m[0,2] - m[2,0] ) );
		q.z *= Mathf.Sign( q.z * ( m[1,0] - m[0,1] ) );
		return q;
	}
}

    public class NSArray : NSArray<object> {
	
		public NSArray(){}
        public NSArray(object[] objs) : base(objs) { }

        public static NSArray arrayWithObjects(params object[] objs) {
			NSArray a = new NSArray();
			// A trailing null is dropped as a terminator, and only the last element is checked:
			// (a, b, null) gives [a, b], while (a, null, b) keeps all three. objs needs at least
			// one element, or objs[objs.Length - 1] throws.
			int count = objs[objs.Length - 1] == null ? objs.Length -1 : objs.Length;
			for(int i = 0;i < count;i++)
				a.Add(objs[i]);
			
			return a;
		}
	}


	/// <summary>
	/// A List&lt;T&gt; that can write itself as a plist array through ArrayWriterInterface, which
	/// lets writeElement nest lists inside dictionaries and other lists.
	/// </summary>
	public class NSArray<T> : List<T>, ArrayWriterInterface {
		
		public NSArray(){}
        public NSArray(T[] objs) { for (int i = 0; i < objs.Length; i++) { Add(objs[i]); } }

        public T objectAtIndex(int index) { return this[index]; }
		public int count() { return Count; }
		public void release() { }

        public static NSArray array() { return new NSArray(); }
        public static NSArray arrayWithObject(T o) { return new NSArray(){ o }; }
        public static NSArray<T> arrayWithObjects(params T[] objs)
        {
            NSArray<T> a = new NSArray<T>();
            // Same trailing-null rule as the untyped version. For a value-type T the null test is
            // always false, so every element is kept.
            int count = objs[objs.Length - 1] == null ? objs.Length - 1 : objs.Length;
            for (int i = 0; i < count; i++)
                a.Add(objs[i]);

            return a;
        }

        public NSMutableArray initWithContentsOfFile(string path)
        {
            // DTDs are accepted, but with no resolver set, no external DTD or entity is fetched;
            // validation is off.
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.ProhibitDtd = false;
            readerSettings.XmlResolver = null;
            readerSettings.ValidationType = ValidationType.None;
            XDocument doc;
            using (XmlReader reader = XmlReader.Create(path, readerSettings))
                doc = XDocument.Load(reader);

            // Expects a plist root whose array child holds the items; if either is missing,
            // Element returns null and the next line throws. The result is a new list built by
            // NSDictionary.ParseArray, separate from this instance.
            XElement plist = doc.Element("plist");
            XElement topElement = plist.Element("array");
            System.Collections.Generic.IEnumerable<XElement> elements = topElement.Elements();
            return NSDictionary.ParseArray(elements);
        }

        public static NSMutableArray arrayWithContentsOfFile(string path)
        {
            NSMutableArray a = new NSMutableArray();
            return a.initWithContentsOfFile(path);
        }

        public void writeToFileatomically(string path, bool atomically)
        {
            XmlWriter writer = XmlWriter.Create(path);

            XDocument doc = new XDocument();
            XElement plist = new XElement("plist");
            write(plist);

            doc.Add(plist);

            doc.WriteTo(writer);
            writer.Close();
        }

        /// <summary>
        /// Appends exactly one array element to target. Each item goes through writeElement, which
        /// recurses into nested dictionaries and lists.
        /// </summary>
        public void write(XElement target)
        {
            XElement array = new XElement("array");
            foreach (T o in this)
            {
                writeElement(array, o);
            }
            target.Add(array);
        }

        public static void writeElement(XElement target, object o)
        {

            // Checks run in order and the first match wins. Integers and reals are written with
            // ToString in the current culture, and ParseValue turns commas back into dots when
            // reading reals. Null fails every IsInstanceOfType test and reaches the null branch,
            // which logs and adds nothing. That leaves a dictionary key with no value after it,
            // which Parse drops on reading.
            if (typeof(string).IsInstanceOfType(o))
                target.Add(new XElement("string", o.ToString()));
            else if (typeof(int).IsInstanceOfType(o) || typeof(uint).IsInstanceOfType(o) || typeof(long).IsInstanceOfType(o) || typeof(ulong).IsInstanceOfType(o) || typeof(short).IsInstanceOfType(o) || typeof(ushort).IsInstanceOfType(o))
                target.Add(new XElement("integer", o.ToString()));
            else if (typeof(float).IsInstanceOfType(o) || typeof(double).IsInstanceOfType(o))
                target.Add(new XElement("real", o.ToString()));
            else if (typeof(bool).IsInstanceOfType(o))
                target.Add(new XElement((Convert.ToBoolean(o) ? "true" : "false")));
            else if (typeof(NSDictionary).IsInstanceOfType(o))
                ((NSDictionary)o).write(target);
            else if (typeof(ArrayWriterInterface).IsInstanceOfType(o))
                ((ArrayWriterInterface)o).write(target);
            else if (typeof(NSDate).IsInstanceOfType(o)) {
                NSDate d = (NSDate)o;
                // Dates are converted to UTC and written with a Z suffix, so 14:30 local time at
                // UTC+2 is written as 12:30:00Z.
                target.Add(new XElement("date", d.internalDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ")));
            }
            else if (o == null)
                Debug.LogError("null item");
            else if (o.GetType().IsEnum)
                target.Add(new XElement("integer", Convert.ToInt32(o).ToString()));
			else if(typeof(NSData).IsInstanceOfType(o)){
				// NSData accepts null bytes when built, so this branch logs and writes nothing
				// rather than failing in ToBase64String.
				if ((o as NSData).bytes == null) {
					Debug.LogError("null bytes in NSData when writing xml");
				}
				else {
					target.Add(new XElement("data",Convert.ToBase64String((o as NSData).bytes)));
				}
			}
			else if(typeof(byte[]).IsInstanceOfType(o)){
				// A bare byte array is written like NSData and reads back as NSData.
				target.Add(new XElement("data",Convert.ToBase64String((o as byte[]))));
			}
            else {
                // Any other type stops the whole write after logging its name, so every value in a
                // dictionary or list that gets serialized must be one of the types above.
                Debug.LogError("Need to implement type " + o.GetType().ToString() + " in array write");
                throw new Exception();
            }

        }
    }

    public class NSBundle
    {
        public NSBundle() { }

        public static NSBundle mainBundle() { return new NSBundle(); }

        public NSArray loadNibNamedowneroptions(string name, UIView owner, object options)
        {
            // Everything from the first '~' on is cut off to get the type name, so Menu~ipad maps
            // to type Menu. That class must exist under exactly this name and have a public
            // parameterless constructor for the Invoke below.
            string nibName = name;
            if (nibName.IndexOf('~') != -1) {
                nibName = nibName.Substring(0, nibName.IndexOf('~'));
            }
            Type viewType = Type.GetType(nibName);
			
			

            // The prefab is loaded from Resources under Prefabs/UI, using the file name without
            // extension of what AssetManager.getFilePath returns.
            name = Path.GetFileNameWithoutExtension(AssetManager.getFilePath(name, "nib"));
            GameObject nibGameObject = (GameObject)UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/UI/"+name));
            NSArray result = new NSArray();

            // The children are copied to a list first, because matching children are reparented
            // inside the loop, which changes the child collection being walked.
            foreach (Transform t in Enumerable.Cast<Transform>(nibGameObject.transform).ToList())
            {
                // Children are matched case-insensitively through ToLower, and each match gets its
                // own new instance of viewType.
                if (t.name.ToLower() == "view")
                {
                    UIView v = (UIView)viewType.GetConstructor(Type.EmptyTypes).Invoke(null);

                    //can this view have a panel
                    if (t.gameObject.GetComponent<UIPanel>() == null && v.RequiresPanelOnLoad())
                    {
                        UIPanel p = t.gameObject.AddComponent<UIPanel>();
                        p.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
                        UIWidget w = t.gameObject.GetComponent<UIWidget>();

                        float width;
                        float height;
                        // A widget reporting 100 by 100 with a local scale longer than 8 takes its
                        // size from the scale instead: scale (320, 480, 1) gives a 320 by 480 clip
                        // region.
                        if (w.width == 100 && w.height == 100)
                        {
                            if (w.cachedTransform.localScale.magnitude > 8)
                            {
                                Vector3 scale = w.cachedTransform.localScale;
                                width = Mathf.Abs(Mathf.RoundToInt(scale.x));
                                height = Mathf.Abs(Mathf.RoundToInt(scale.y));
                            }
                            else
                            {
                                width = w.width;
                                height = w.height;
                            }
                        }
                        else
                        {
                            width = w.width;
                            height = w.height;
                        }

                        p.baseClipRegion = new Vector4(0, 0, width, height);
                        
                        // Once its size is copied, the widget is removed, so this object keeps the
                        // panel and no widget. Unity's Destroy takes effect at the end of the
                        // frame.
                        UnityEngine.Object.Destroy(w);
                    }

                    // A panel, from the prefab or added above, takes precedence; only views
                    // without one use their widget as the root.
                    v.unityPanel = t.gameObject.GetComponent<UIPanel>();
                    if (v.unityPanel != null) {
                        // Both branches move the object under the GameObject named UICoreView,
                        // with zero position and unit scale, so it outlives the prefab instance
                        // destroyed below. GameObject.Find gives null when no active object has
                        // that name, and .transform then throws.
                        v.unityPanel.transform.parent = GameObject.Find("UICoreView").transform;
                        v.unityPanel.transform.localPosition = Vector3.zero;
                        v.unityPanel.transform.localScale = Vector3.one;
                    }
                    else {
                        v.unityWidget = t.gameObject.GetComponent<UIWidget>();
                        if (v.unityWidget != null) {
                            v.unityWidget.transform.parent = GameObject.Find("UICoreView").transform;
                            v.unityWidget.transform.localPosition = Vector3.zero;
                            v.unityWidget.transform.localScale = Vector3.one;
                        }


                        if(v is UITableViewCell)
                        {
                            v.unityWidget.gameObject.AddComponent<UIKeyNavigation>();
                        }
                    }

                    v.superview = owner;

                    // our hierarchy requires the view name to match the game object name
                    t.name = nibGameObject.name;
                    UIViewController.SetReflectedFieldValues(v, t, v);
                    // Views are returned inactive, and the caller has to activate them.
                    t.gameObject.SetActive(false);
                    result.Add(v);
                }
            }

            // The returned views survive this because they were already moved out of the instance;
            // children not named view are destroyed with it.
            UnityEngine.Object.Destroy(nibGameObject);
        
            return result;
        }
    }

    public class NSCoder
    {
        public NSCoder() { }
    }

    public class NSData
    {
        public byte[] bytes;
        /// <summary>
        /// A null array is logged but still stored; writeElement reports it again later.
        /// </summary>
        public NSData(byte[] data) {
            if (data == null) {
                Debug.LogError("null passed to NSData");
            }
            bytes = data;
        }
    }

    

    public struct NSDate
    {
        public DateTime internalDate;
        public NSDate(DateTime dt) { internalDate = dt; }

        /// <summary>
        /// DateTime.Now has Kind Local.
        /// </summary>
        public static NSDate date() { return new NSDate() { internalDate = DateTime.Now }; }

        /// <summary>
        /// Invariant general format: month/day/year, then 24-hour time.
        /// </summary>
        public string DateString() { return internalDate.ToString(CultureInfo.InvariantCulture); }
        /// <summary>
        /// Whole seconds since the reference instant built here: one day after it gives 86400.
        /// Subtract ignores Kind, so a Local value is measured by its clock reading, and the int
        /// cast drops fractions.
        /// </summary>
        public int timeIntervalSinceReferenceDate() { DateTime reference = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); return (int)internalDate.Subtract(reference).TotalSeconds; }
    }

    /// <summary>
    /// Every setter wraps the value in a new DictionaryValueItem.
    /// </summary>
    public class NSDictionary : Dictionary<string, DictionaryValueItem>
    {
        public NSDictionary() { }

        public NSDictionary retain() { return this; }

        /// <summary>
        /// A missing key gives a fresh DictionaryValueItem(null) that is not added, so lookups
        /// never return null and never change the contents.
        /// </summary>
        public DictionaryValueItem objectForKey(string key) { DictionaryValueItem dvi; if (!TryGetValue(key, out dvi)) { dvi = new DictionaryValueItem(null); } return dvi; }
        /// <summary>
        /// Integer keys are looked up by their decimal text, so objectForKey(5) and
        /// objectForKey("5") reach the same entry.
        /// </summary>
        public DictionaryValueItem objectForKey(int ikey) { DictionaryValueItem dvi; string key = ikey.ToString();if (!TryGetValue(key, out dvi)) { dvi = new DictionaryValueItem(null); } return dvi; }
        /// <summary>
        /// Setters overwrite an existing key through the indexer instead of throwing.
        /// </summary>
        public void setObjectforKey(DictionaryValueItem dvi, string key) { this[key] =  new DictionaryValueItem( dvi.pointerValue()); }
		public void setObjectforKey(NSValue no, string key) { this[key] =  new DictionaryValueItem( no.pointerValue()); }
		public void setObjectforKey(NSObject no, string key) { this[key] =  new DictionaryValueItem( no.GetObject()); }
		public void setObjectforKey(object o, string key) { this[key] =  new DictionaryValueItem( o); }
        public void removeObjectForKey(string key) { if (ContainsKey(key)) { Remove(key); } }

        public NSMutableDictionary copyMutableDeep()
        {
            NSMutableDictionary copy = new NSMutableDictionary();
            foreach (string key in Keys)
            {
                // Each value is copied through copyMutableDeep into a new NSMutableDictionary, and
                // the receiver is left unchanged.
                copy.setObjectforKey(objectForKey(key).copyMutableDeep(), key);
            }
            return copy;
        }
		
		/// <summary>
		/// Adds to the current entries and overwrites matching keys, then returns this so the call
		/// can be chained.
		/// </summary>
		public NSDictionary initWithDictionary(NSDictionary dict)
		{
			foreach(string key in dict.Keys)
			{
				setObjectforKey(dict.objectForKey(key),key);
			}
			return this;
		}

        public void addEntriesFromDictionary(NSDictionary dict)
        {
            foreach (string key in dict.Keys)
            {
                setObjectforKey(dict.objectForKey(key), key);
            }
        }

        public void removeAllObjects()
        {
            Clear();
        }

        /// <summary>
        /// objs drives the loop: keys needs at least objs.Count entries or indexing throws. Extra
        /// keys are ignored, and a repeated key keeps the later value.
        /// </summary>
        public static NSDictionary dictionaryWithObjectsforKeys(IList<object> objs,IList<string> keys){
            NSDictionary dict = new NSDictionary();
            for (int i = 0; i < objs.Count; i++) {
                dict[keys[i]] = new DictionaryValueItem(objs[i]);    
            }
            return dict;
        }
		
		/// <summary>
		/// Arguments alternate value then key. The i &lt;= Length-2 test drops an odd trailing
		/// argument, such as a null terminator, and Add throws on a repeated key: ("a", "k1", 5,
		/// "k2", 7) gives k1="a" and k2=5, and ignores 7.
		/// </summary>
		public static NSDictionary dictionaryWithObjectsAndKeys(params object[] objs) { 
			NSDictionary dict = new NSDictionary();
			for(int i = 0; i < objs.Length;i+=2){
				if(i <= objs.Length-2){
					dict.Add((string)objs[i+1],new DictionaryValueItem(objs[i]));
				}
			}
			
			return dict;
		}

        /// <summary>
        /// Pairs are key then value, the reverse of dictionaryWithObjectsAndKeys. An odd length
        /// throws on objs[i+1].
        /// </summary>
        public static NSDictionary dictionaryInitialiseFromArray(object[] objs){
            NSDictionary dict = new NSDictionary();
            for (int i = 0; i < objs.Length; i+=2) {
                dict.Add((string)objs[i],new DictionaryValueItem(objs[i+1]));    
            }
            return dict;
        }

        /// <summary>
        /// A null path gives null, not an empty dictionary.
        /// </summary>
        public static NSDictionary dictionaryWithContentsOfFile(string path) { if (path == null) { return null; } NSDictionary dict = new NSDictionary(); dict.loadFromFile(path); return dict; }

        public void loadFromXml(string xmlString)
        {
            // A null or empty string is logged and leaves the dictionary as it was.
            if (String.IsNullOrEmpty(xmlString)) {
                Debug.LogError("loading empty xml string");
                return;
            }
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.ProhibitDtd = false;
            readerSettings.XmlResolver = null;
            readerSettings.ValidationType = ValidationType.None;
            XmlReader reader = XmlReader.Create(new StringReader(xmlString), readerSettings);
            XDocument doc = XDocument.Load(reader);

            // Parsed entries are added on top of the existing ones, and matching keys are
            // overwritten.
            XElement plist = doc.Element("plist");
            XElement topElement = plist.Element("dict");
            System.Collections.Generic.IEnumerable<XElement> elements = topElement.Elements();

            NSDictionary.Parse(this, elements);
        }

        protected void loadFromFile(string path)
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.ProhibitDtd = false;
            readerSettings.XmlResolver = null;
            readerSettings.ValidationType = ValidationType.None;
            XDocument doc;
            using (XmlReader reader = XmlReader.Create(path, readerSettings))
                doc = XDocument.Load(reader);

            XElement plist = doc.Element("plist");
            XElement topElement = plist.Element("dict");
            System.Collections.Generic.IEnumerable<XElement> elements = topElement.Elements();

            NSDictionary.Parse(this, elements);
        }

        private static void Parse(NSDictionary dict, System.Collections.Generic.IEnumerable<XElement> elements)
        {
            // Children alternate key and value. When element i+1 is also a key, i-- plus the
            // loop's += 2 moves on to i+1, dropping the key at i: [key a, key b, string x] stores
            // only b = x. A last element with no partner ends parsing.
            for (int i = 0; i < elements.Count(); i += 2)
            {
                if (i == elements.Count() - 1)
                { return; }
                if (elements.ElementAt(i + 1).Name == "key") {
                    i--; //just skip these bogus key values that crept in from bugs fixed by 5555537
                    continue;
                }
                XElement keyElement = elements.ElementAt(i);
                XElement valueElement = elements.ElementAt(i + 1);

                // A later duplicate key overwrites the earlier one.
                dict[keyElement.Value] = new DictionaryValueItem(NSDictionary.ParseValue(valueElement));
            }
        }

        /// <summary>
        /// Unsupported elements add a null, so the list length matches the element count.
        /// </summary>
        public static NSMutableArray ParseArray(System.Collections.Generic.IEnumerable<XElement> elements)
        {
            NSMutableArray answer = new NSMutableArray();
            foreach (XElement e in elements)
            {
                object o = ParseValue(e);
                answer.Add(o);
            }

            return answer;
        }

        private static object ParseValue(XElement val)
        {
            // integer uses Int32.Parse, so values outside Int32 range or with a fraction throw.
            // true and false are empty elements whose name is the value. dict and array recurse,
            // giving mutable containers.
            switch (val.Name.ToString())
            {
                case "string":
                    return val.Value;
                case "integer":
                    return Int32.Parse(val.Value);
                case "real":
                    return float.Parse(val.Value.Replace(",","."), NumberStyles.Float, CultureInfo.InvariantCulture);
                case "true":
                    return true; ;
                case "false":
                    return false;
                case "dict":
                    NSMutableDictionary dict = new NSMutableDictionary();
                    NSDictionary.Parse(dict, val.Elements());
                    return dict;
                case "array":
                    NSMutableArray array = NSDictionary.ParseArray(val.Elements());
                    return array;
                case "data":
                    return new NSData(System.Convert.FromBase64String(val.Value));
                case "date":
                    // DateTime.Parse reads the Z suffix written by writeElement and returns local
                    // time.
                    return new NSDate(DateTime.Parse(val.Value));
                default:
                    Debug.LogError("Unsupported element in xml : " + val.Name.ToString());
                    return null;
            }
        }



        /// <summary>
        /// One line per entry; nested values are indented one more tab through the value's own
        /// dump.
        /// </summary>
        public void dump(TextWriter writer, string prefix)
        {
            foreach (KeyValuePair<string, DictionaryValueItem> o in this)
            {
                writer.Write(prefix + "key : " + o.Key + " value: ");
                o.Value.dump(writer, prefix + "\t");
                writer.WriteLine();
            }
        }

        public void dump(string filename)
        {
            StreamWriter writer = new StreamWriter(filename);
            dump(writer, string.Empty);
            writer.Close();
        }

        /// <summary>
        /// Each entry becomes a key element followed by its value element, the pairing Parse
        /// expects when reading back.
        /// </summary>
        public void write(XElement target)
        {
            XElement dict = new XElement("dict");
            foreach (KeyValuePair<string, DictionaryValueItem> o in this)
            {
                dict.Add(new XElement("key", o.Key.ToString()));
                NSArray<object>.writeElement(dict, o.Value.pointerValue());
            }
            target.Add(dict);
        }

        public string toXmlString()
        {
			MemoryStream memoryStream = new MemoryStream();
			XmlWriterSettings writersettings = new XmlWriterSettings();
			// UTF8Encoding(false) writes no byte order mark, so the returned string does not start
			// with U+FEFF.
			writersettings.Encoding = new UTF8Encoding(false);
			writersettings.Indent = true;
			
			// Only the encoding is taken from writersettings; indentation is set on the
			// XmlTextWriter itself.
			XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, writersettings.Encoding);
			xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.Indentation = 4;
			
            XDocument doc = new XDocument();
            XElement plist = new XElement("plist");
            write(plist);

            doc.Add(plist);

            doc.WriteTo(xmlWriter);
            xmlWriter.Flush();
            xmlWriter.Close();
			
			return writersettings.Encoding.GetString(memoryStream.ToArray());
		}

		public void writeToFileatomically(string filePath, bool atomically){
			
			
			// File.WriteAllText writes UTF-8 without a byte order mark and replaces any existing
			// file.
			File.WriteAllText(filePath,toXmlString());
		}
    }

    public class NSFileCoordinator {
        public NSFileCoordinator() { }
    }

    public class NSFileVersion {
        public bool resolved;
        public NSFileVersion() { }

        public NSURL URL() { return new NSURL(); }
    }

    /// <summary>
    /// Holds the section at position 0 and the row or item at position 1:
    /// indexPathForRowinSection(3, 1) stores [1, 3], so row is 3 and section is 1. A path from
    /// indexPathWithIndex has no position 1 for row.
    /// </summary>
    public class NSIndexPath : ListHelper<int>
    {
        public NSIndexPath() { }

        public int row { get { return this[1]; } }
        public int section { get { return this[0]; } }

        public int indexAtPosition(int pos) { return this[pos]; }

        public static NSIndexPath indexPathWithIndex(int i) { return new NSIndexPath() { i }; }
        public static NSIndexPath indexPathForRowinSection(int r, int s) { return new NSIndexPath() { s, r}; }
        public static NSIndexPath indexPathForIteminSection(int i, int s) { return new NSIndexPath() { s, i}; }
    }

    public class NSMutableArray : NSArray {

        public NSMutableArray() { }
        public NSMutableArray(object[] objs) : base(objs) { }

        /// <summary>
        /// Only references are copied; the elements are shared with a.
        /// </summary>
        public static NSMutableArray arrayWithArray(NSArray a) { NSMutableArray m = new NSMutableArray();m.AddRange(a);return m; }

        public NSMutableArray copyMutableDeep()
        {
            NSMutableArray copy = new NSMutableArray();
            foreach (var obj in this)
            {
				// Each element goes through DictionaryValueItem.DeepCopy into a new list, so later
				// changes to this list do not reach the copy.
				copy.Add(DictionaryValueItem.DeepCopy(obj));
            }
            return copy;
        }

        public static NSMutableArray arrayWithObject(object o) { return new NSMutableArray() { o }; }
        /// <summary>
        /// Capacity only reserves storage; Count stays 0.
        /// </summary>
        public static NSMutableArray arrayWithCapacity(int capacity) { return new NSMutableArray().initWithCapacity(capacity);  }
        public NSMutableArray initWithCapacity(int capacity){ Capacity= capacity; return this;  }

        public void addObject(object o) { Add(o); }
        public void insertObjectatIndex(object o, int index) { Insert(index, o); }
        public void removeObjectAtIndex(int index) { RemoveAt(index); }
        public bool containsObject(object o) { return Contains(o); }
        /// <summary>
        /// Removes only the first element equal to o.
        /// </summary>
        public void removeObject(object o) { Remove(o); }
        /// <summary>
        /// Throws on an empty list, since Count - 1 is -1.
        /// </summary>
        public void removeLastObject() { RemoveAt(Count - 1); }
        public void removeAllObjects() { Clear(); }
        public int indexOfObject(object o) { return IndexOf(o); }
        public void addObjectsFromArray(NSMutableArray a) { AddRange(a); }
		public void addObjectsFromArray (NSArray a) { AddRange(a); }
		


        // these are extension methods not apple ones
        public static NSMutableArray arrayWithObjects(params object[] objs)
        {
            NSMutableArray a = new NSMutableArray();
			a.initWithObjects(objs);
			
            return a;
        }
		
		public NSMutableArray initWithObjects(params object[] objs){
			// Appends to the existing contents, using the same trailing-null rule as
			// NSArray.arrayWithObjects.
			int count = objs[objs.Length - 1] == null ? objs.Length - 1 : objs.Length;
			for (int i = 0; i < count; i++)
				Add(objs[i]);
			
			return this;
		}
		
		
        /// <summary>
        /// With three items, index 3 appends a fourth and index 1 replaces the second; an index
        /// above Count throws from the indexer.
        /// </summary>
        public void setObjectatIndexedSubscript(object obj, int index){
            if (index == Count)
            {
                Add(obj);
            }
            else {
                this[index] = obj;
            }
        }
    }

    public class NSMutableArray<T> : NSArray<T>
    {
        public NSMutableArray() { }
        public NSMutableArray(T[] objs) : base(objs) { }

        public NSMutableArray<T> copyMutableDeep()
        {
            NSMutableArray<T> copy = new NSMutableArray<T>();
            foreach (T obj in this)
            {
                // DeepCopy's result is cast back to T, which throws InvalidCastException if it is
                // another type.
                copy.Add((T)DictionaryValueItem.DeepCopy(obj));
            }
            return copy;
        }

        /// <summary>
        /// Returns the untyped NSMutableArray.
        /// </summary>
        public static NSMutableArray arrayWithObject(object o) { return new NSMutableArray() { o }; }
        public static NSMutableArray<T> arrayWithCapacity(int capacity) { return new NSMutableArray<T>().initWithCapacity(capacity); }
        public NSMutableArray<T> initWithCapacity(int capacity) { Capacity = capacity; return this; }

        public void addObject(T o) { Add(o); }
        public void insertObjectatIndex(T o, int index) { Insert(index, o); }
        public void removeObjectAtIndex(int index) { RemoveAt(index); }
        public bool containsObject(T o) { return Contains(o); }
        public void removeObject(T o) { Remove(o); }
        public void removeLastObject() { RemoveAt(Count - 1); }
        public void removeAllObjects() { Clear(); }
        public int indexOfObject(T o) { return IndexOf(o); }
        public void addObjectsFromArray(IEnumerable<T> a) { AddRange(a); }


        // these are extension methods not apple ones
        public static NSMutableArray<T> arrayWithObjects(params T[] objs)
        {
            NSMutableArray<T> a = new NSMutableArray<T>();
            a.initWithObjects(objs);

            return a;
        }

        public NSMutableArray<T> initWithObjects(params T[] objs)
        {
            int count = objs[objs.Length - 1] == null ? objs.Length - 1 : objs.Length;
            for (int i = 0; i < count; i++)
                Add(objs[i]);

            return this;
        }

        /// <summary>
        /// Each element is cast to T in the foreach; one of another type throws partway through,
        /// and no list is returned.
        /// </summary>
        public static NSMutableArray<T> arrayWithArray(NSArray a) { NSMutableArray<T> m = new NSMutableArray<T>(); foreach (T o in a) { m.Add(o); } return m; }
        public static NSMutableArray<T> arrayWithArray(NSArray<T> a) { NSMutableArray<T> m = new NSMutableArray<T>(); m.AddRange(a); return m; }


        public void setObjectatIndexedSubscript(T obj, int index)
        {
            if (index == Count)
            {
                Add(obj);
            }
            else
            {
                this[index] = obj;
            }
        }

    }

    public class NSMutableDictionary : NSDictionary
    {
        public NSMutableDictionary() { }

        public NSMutableDictionary initWithCapacity(Int32 capacity) { return this; }
        public static NSMutableDictionary dictionaryWithCapacity(Int32 capacity) { return new NSMutableDictionary().initWithCapacity(capacity); }
        /// <summary>
        /// The base method returns this, so the cast always succeeds.
        /// </summary>
        public NSMutableDictionary initWithDictionary(NSDictionary dict) { return (NSMutableDictionary)base.initWithDictionary(dict); }
        public static new NSMutableDictionary dictionaryWithContentsOfFile(string path) { NSMutableDictionary dict = new NSMutableDictionary(); dict.loadFromFile(path); return dict; }
        public NSMutableDictionary initWithContentsOfFile(string path) { base.loadFromFile(path); return this; }
		
		// extension function so we can instantiate a dictionary with a single key:value pair
		public static NSMutableDictionary dictionaryWithObjectforKey(object obj,string key){
			NSMutableDictionary dict = new NSMutableDictionary();
			dict[key] = new DictionaryValueItem(obj);
			return dict;
		}
		
		/// <summary>
		/// Same value-then-key order and odd-length rule as the NSDictionary version.
		/// </summary>
		public static new NSMutableDictionary dictionaryWithObjectsAndKeys(params object[] objs) { 
			NSMutableDictionary dict = new NSMutableDictionary();
			for(int i = 0; i < objs.Length;i+=2){
				if(i <= objs.Length-2){
					dict.Add((string)objs[i+1],new DictionaryValueItem(objs[i]));
				}
			}
			
			return dict;
		}
    }
#endregion
