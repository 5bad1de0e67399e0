/*
 * Fetches two promotional lists over HTTP and fills fixed UI slot arrays from them: one list of
 * games, each with a name, description, image and link, and one list of named stream links.
 * OnEnable drives the flow. It enlarges the menu once through SetAndroidSize and rebuilds both
 * request URLs in SetParams. Then, unless in TV mode, it starts the HandleMoreGames and
 * HandleStreams coroutines. Each coroutine scrapes the returned markup by splitting strings, hides
 * unused slots, and sizes its background to the number of filled entries. It then publishes its
 * links and enabled flag through static fields. A caught failure is logged where shown and sets
 * the matching flag false.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Timers;
using Parse;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class URLParser : MonoBehaviour
{
    /// <summary>
    /// Any value set in the inspector is overwritten by SetParams each time the component is
    /// enabled.
    /// </summary>
    [SerializeField]
    private string moreGamesURL = string.Empty;
    [SerializeField]
    private string streamsURL = string.Empty;

    /// <summary>
    /// Each array is assigned only when a fetch fills at least one slot, and index i matches slot
    /// i.
    /// </summary>
    public static string[] MoreGamesLinks = null;
    public static string[] StreamsLinks = null;

    private string regionInfo;

    /// <summary>
    /// Set true only after a list has been filled, and cleared by any caught failure; being static,
    /// the value outlives a single enable or instance.
    /// </summary>
    public static bool moreGamesEnabled = false;
    public static bool streamsEnabled = false;

    /// <summary>
    /// OnEnable runs on every re-enable, and repeating SetAndroidSize would compound the scale and
    /// fonts (1.4, then 1.96, and so on).
    /// </summary>
    private bool androidSizeSet = false;

    private const float BUTTONS_LARGE_SEPERATION = 3f;
    private const float ANDROID_SIZE = 1.4f;
    private const float MOREGAMES_LARGE_Y_POSITION = -41f;
    private const float STREAMS_LARGE_Y_POSITION = -96f;

    /// <summary>
    /// Background height is base plus count times indent; for example three streams give 30 + 3 ×
    /// 33 = 129, and two games give 17 + 2 × 68 = 153.
    /// </summary>
    private const int MOREGAMES_BACKGROUND_BASE_SIZE = 17;
    private const int MOREGAMES_BACKGROUND_GAME_INDENT = 68;
    private const int STREAMS_BACKGROUND_BASE_SIZE = 30;
    private const int STREAMS_BACKGROUND_GAME_INDENT = 33;

    [SerializeField]
    private GameObject moreGamesButton;
    [SerializeField]
    private GameObject moreGamesView;
    [SerializeField]
    private UIWidget moreGamesBackground;
    /// <summary>
    /// One inspector-assigned display slot; the length of moreGamesViewArray caps how many games
    /// can be shown.
    /// </summary>
    [System.Serializable]
    public class MoreGamesView
    {
        public GameObject gameView;
        public GameObject gameViewSeperator;
        public UILabel gameName;
        public UILabel gameDescription;
        public UITexture gameImage;
    }
	
    public MoreGamesView[] moreGamesViewArray;

    [SerializeField]
    private GameObject streamsButton;
    [SerializeField]
    private GameObject streamsView;
    [SerializeField]
    private UIWidget streamsBackground;
    /// <summary>
    /// One inspector-assigned stream slot; the length of streamsViewArray caps how many streams can
    /// be shown.
    /// </summary>
    [System.Serializable]
    public class StreamsView
    {
        public GameObject streamView;
        public GameObject streamViewSeperator;
        public UILabel streamName;
    }

    public StreamsView[] streamsViewArray;

    [SerializeField]
    private GameObject achievementsButton;

    /// <summary>
    /// URLs are rebuilt on every enable; in TV mode no fetch starts, so the static lists and flags
    /// keep whatever they held before.
    /// </summary>
    void OnEnable()
    {
        if (!androidSizeSet)
        {
            SetAndroidSize();
            androidSizeSet = true;
        }
			
        SetParams();

        if (GameStartup.tvMode)
            return;

        StartCoroutine(HandleMoreGames());
        StartCoroutine(HandleStreams());
    }

    /// <summary>
    /// Parents are scaled by 1.4 and their labels by 5/7, so a label's net scale is 1.4 × 5/7 = 1.
    /// Each font size is raised by 1.4 instead, so text renders at a larger size rather than being
    /// stretched.
    /// </summary>
    private void SetAndroidSize()
    {
        //Set More Games Button Size
        moreGamesButton.transform.localScale = ANDROID_SIZE * Vector3.one;

        Vector2 moreGamesButtonPositionRef = moreGamesButton.transform.localPosition;
        // Children are found by exact name, so renaming them in the scene breaks this lookup.
        UILabel moreGamesButtonLabel = moreGamesButton.transform.FindChild("m_moreGamesButton").GetComponent<UILabel>();
        moreGamesButtonLabel.transform.localScale = (5f/7f) * Vector3.one;
        moreGamesButtonLabel.fontSize = LargeFont(moreGamesButtonLabel.fontSize);

        // The gap is the button height times 1.4; for a height of 40 it is 56, so with the
        // separation of 3 the streams button sits 59 below the more-games button and achievements
        // sits 118 below.
        float tempMoreGamesButtonGap = moreGamesButton.GetComponent<UIWidget>().localSize.y * ANDROID_SIZE;

        //Set Streams Button Size
        streamsButton.transform.localScale = ANDROID_SIZE * Vector3.one;
        UILabel streamsButtonLabel = streamsButton.transform.FindChild("m_streamsButton").GetComponent<UILabel>();
        streamsButtonLabel.transform.localScale = (5f/7f) * Vector3.one;
        streamsButtonLabel.fontSize = LargeFont(streamsButtonLabel.fontSize);

        streamsButton.transform.localPosition = moreGamesButtonPositionRef - new Vector2(0, BUTTONS_LARGE_SEPERATION + tempMoreGamesButtonGap);

        //Set Achievements Button Size
        achievementsButton.transform.localScale = ANDROID_SIZE * Vector3.one;
        UILabel achievementsButtonLabel = achievementsButton.transform.FindChild("Label 'Achievements'").GetComponent<UILabel>();
        achievementsButtonLabel.transform.localScale = (5f/7f) * Vector3.one;
        achievementsButtonLabel.fontSize = LargeFont(achievementsButtonLabel.fontSize);

        achievementsButton.transform.localPosition = moreGamesButtonPositionRef - new Vector2(0, 2f * (BUTTONS_LARGE_SEPERATION + tempMoreGamesButtonGap));

        //Set More Games List
        moreGamesView.transform.localScale = ANDROID_SIZE * Vector3.one;

        for(int i = 0; i < moreGamesViewArray.Length; i++) {
            moreGamesViewArray[i].gameName.transform.localScale = (5f/7f) * Vector3.one;
            moreGamesViewArray[i].gameName.fontSize = LargeFont(moreGamesViewArray[i].gameName.fontSize);
            Vector2 originalGameNameSize = moreGamesViewArray[i].gameName.localSize;
            // Label boxes grow by the same factor so the larger font still fits; for example a
            // width of 150 becomes 210.
            moreGamesViewArray[i].gameName.GetComponent<UIWidget>().SetDimensions(Mathf.RoundToInt(ANDROID_SIZE * originalGameNameSize.x), Mathf.RoundToInt(ANDROID_SIZE * originalGameNameSize.y));

            moreGamesViewArray[i].gameDescription.transform.localScale = (5f/7f) * Vector3.one;
            moreGamesViewArray[i].gameDescription.fontSize = LargeFont(moreGamesViewArray[i].gameDescription.fontSize);
            Vector2 originalGameDescriptionSize = moreGamesViewArray[i].gameDescription.localSize;
            moreGamesViewArray[i].gameDescription.GetComponent<UIWidget>().SetDimensions(Mathf.RoundToInt(ANDROID_SIZE * originalGameDescriptionSize.x), Mathf.RoundToInt(ANDROID_SIZE * originalGameDescriptionSize.y));
        }

        //Set Streams List
        streamsView.transform.localScale = ANDROID_SIZE * Vector3.one;

        for(int i = 0; i < streamsViewArray.Length; i++) {
            streamsViewArray[i].streamName.transform.localScale = (5f/7f) * Vector3.one;
            streamsViewArray[i].streamName.fontSize = LargeFont(streamsViewArray[i].streamName.fontSize);
            Vector2 originalStreamNameSize = streamsViewArray[i].streamName.localSize;
            streamsViewArray[i].streamName.GetComponent<UIWidget>().SetDimensions(Mathf.RoundToInt(ANDROID_SIZE * originalStreamNameSize.x), Mathf.RoundToInt(ANDROID_SIZE * originalStreamNameSize.y));
        }

        //Readjust List Positions
        moreGamesView.transform.localPosition = new Vector2(moreGamesView.transform.localPosition.x, MOREGAMES_LARGE_Y_POSITION);
        streamsView.transform.localPosition = new Vector2(streamsView.transform.localPosition.x, STREAMS_LARGE_Y_POSITION);
    }

    /// <summary>
    /// Scales a font size by 1.4 and rounds it; for example 20 becomes 28 and 11 becomes 15 (15.4
    /// rounded).
    /// </summary>
    private int LargeFont(int originalValue)
    {
        float original = originalValue;
        float finalValue = original * ANDROID_SIZE;
        return Mathf.RoundToInt(finalValue);
    }

    /// <summary>
    /// Builds the shared query parameters, then both request URLs, which differ only in their
    /// adtype value.
    /// </summary>
    private void SetParams()
    {
        string c_v_param = "&v=3";

        string c_c_param = string.Empty;

        // The value is created once and persisted, so later runs send the same one. Random.Range
        // with ints excludes its maximum, so this yields 0 to 14, written as a single lowercase
        // hex digit from "0" to "e".
        if (PlayerPrefs.HasKey("cohVal")) {
            c_c_param = "&c=" + PlayerPrefs.GetString("cohVal");
        } else {
            string tempValue = Random.Range(0, 15).ToString("X").ToLower();
            PlayerPrefs.SetString("cohVal", tempValue);
            c_c_param = "&c=" + tempValue;
        }

        string c_sp_param = string.Empty;

        // Records the UTC time of the first run, with microseconds, and reuses it on every later
        // run.
        if (PlayerPrefs.HasKey("spTime")) {
            c_sp_param = "&sp=" + PlayerPrefs.GetString("spTime");
        } else {
            string tempValue = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.ffffff");
            PlayerPrefs.SetString("spTime", tempValue);
            c_sp_param = "&sp=" + tempValue;
        }

        string c_lang_param = string.Empty;

        // Any language not listed falls back to EN.
        switch (Localisation.GetLanguage()) {
            case Localisation.SupportedLanguages.eLanguageEnglish:
                c_lang_param = "&lang=EN";
                break;
            case Localisation.SupportedLanguages.eLanguageFrench:
                c_lang_param = "&lang=FR";
                break;
            case Localisation.SupportedLanguages.eLanguageGerman:
                c_lang_param = "&lang=DE";
                break;
            case Localisation.SupportedLanguages.eLanguageItalian:
                c_lang_param = "&lang=IT";
                break;
            case Localisation.SupportedLanguages.eLanguageSpanish:
                c_lang_param = "&lang=ES";
                break;
            default:
                c_lang_param = "&lang=EN";
                break;
        }

        string c_platform_param = string.Empty;

        // Only the two editors, the Linux player and Android are mapped; every other platform
        // reports WIN.
        switch(Application.platform) {
            case RuntimePlatform.WindowsEditor:
                c_platform_param = "&platform=WIN";
                break;
            case RuntimePlatform.OSXEditor:
                c_platform_param = "&platform=OSX";
                break;
            case RuntimePlatform.LinuxPlayer:
                c_platform_param = "&platform=LIN";
                break;
            case RuntimePlatform.Android:
                c_platform_param = "&platform=AND";
                break;
            default:
                c_platform_param = "&platform=WIN";
                break;
        }
            
        string c_store_param = "&store=Google";
            
        string sharedURL = "http://playfuel.net/xpad?app=YOUR_APP_ID&test=no&adtype=";
        // The games request asks for adtype images and the streams request for links; all other
        // parameters are identical.
        moreGamesURL = sharedURL + "images" + c_v_param + c_c_param + c_sp_param + c_lang_param + c_platform_param + c_store_param;
        streamsURL = sharedURL + "links" + c_v_param + c_c_param + c_sp_param + c_lang_param + c_platform_param + c_store_param;

    }
		
    /// <summary>
    /// Downloads the streams page, extracts anchor names and targets, fills slots in page order and
    /// publishes the links.
    /// </summary>
    IEnumerator HandleStreams() {
        List<URLStream> retrievedStreams = new List<URLStream> ();
        string[] fetchedStreamLinks = new string[0];

        WWW streamsPage = new WWW(null);
        try {
            streamsPage = new WWW (streamsURL);
        } catch (Exception) {
            streamsEnabled = false;
        }
        // Suspends the coroutine until the download finishes.
        yield return streamsPage;

        try {
                string pageData = streamsPage.text;

                // An empty response makes the [0] index throw, which the catch below turns into a
                // disabled flag. Only a response whose trimmed text begins with '<' is parsed;
                // otherwise no streams are found and nothing changes.
                if(testString(pageData)[0].Equals('<')) {
                    // Element 0 is the text before the first anchor and is skipped by the loop.
                    string[] paragraphsList = pageData.Split(new string[] {"<a", "</a>"}, System.StringSplitOptions.None);
                    int max_length = paragraphsList.Length;

                    for(int i = 1; i < paragraphsList.Length; i++) {
                        // Only segments whose trimmed, lowercased text starts with href and is
                        // longer than 15 characters are treated as anchors.
                        if(testString(paragraphsList[i]).Length > 15 && testString(paragraphsList[i]).Substring(0, 4) == "href") {
                            URLStream temp_url_stream = new URLStream();

                            // A segment such as href="LINK">Title splits on quotes into href=,
                            // LINK and >Title.
                            string[] elementsList = paragraphsList[i].Split(new string[] { "\""}, System.StringSplitOptions.None);

                            for(int j = 1; j < elementsList.Length; j++) {
                                // The first piece starting with '>' gives the name, taken from the
                                // untrimmed text after '>', so its original case is kept. The
                                // first piece starting with http gives the link.
                                if(testString(elementsList[j]).Length > 1 && testString(elementsList[j]).Substring(0, 1) == ">" && temp_url_stream.name == string.Empty) {
                                    temp_url_stream.name = elementsList[j].Substring(1, (elementsList[j].Length - 1));
                                }
                                if(testString(elementsList[j]).Length > 4 && testString(elementsList[j]).Substring(0, 4) == "http" && temp_url_stream.link == string.Empty) {
                                    temp_url_stream.link = elementsList[j];
                                }
                            }

                            if(temp_url_stream.name != string.Empty && temp_url_stream.link != string.Empty) {
                                retrievedStreams.Add(temp_url_stream);
                            }
                        }
                    }
                }

                int arraySize = retrievedStreams.Count;

                // The count is clamped to the number of slots, so extra streams are ignored.
                if(retrievedStreams.Count > streamsViewArray.Length) {
                    arraySize = streamsViewArray.Length;
                }

                fetchedStreamLinks = new string[arraySize];

                if(arraySize > 0) {
                    for(int i = 0; i < streamsViewArray.Length; i++) {
                        if(i < retrievedStreams.Count) {
                            // The [u] markup underlines the label text.
                            streamsViewArray[i].streamName.text = "[u]" + retrievedStreams[i].name + "[/u]";
                            fetchedStreamLinks[i] = retrievedStreams[i].link;
                        } else {
                            streamsViewArray[i].streamView.SetActive(false);
                            streamsViewArray[i].streamViewSeperator.SetActive(false);
                        }
                    }

                    streamsBackground.height = STREAMS_BACKGROUND_BASE_SIZE + (arraySize * STREAMS_BACKGROUND_GAME_INDENT);
                    // Links and flag are published only when at least one stream was parsed.
                    URLParser.StreamsLinks = fetchedStreamLinks;
                    URLParser.streamsEnabled = true;
                }
        } catch (Exception) {
            Debug.Log("Failed to read url data");
            URLParser.streamsEnabled = false;
        }
    }

    /// <summary>
    /// Runs in three phases: it parses the games page, downloads each image in turn, then keeps
    /// only complete entries and fills the slots.
    /// </summary>
    IEnumerator HandleMoreGames() {

        List<URLGame> retrievedGames = new List<URLGame> ();
        string[] gameLinks = new string[0];

        WWW moreGamesPage = new WWW(null);
        try {
            moreGamesPage = new WWW (moreGamesURL);
        } catch (Exception) {
            Debug.Log ("Failed to obtain url data");
            moreGamesEnabled = false;
        }
        yield return moreGamesPage;

        try {
            string pageData = moreGamesPage.text;

            if(testString(pageData)[0].Equals('<')) {
                // Splits on "<div" and keeps segments that start with class="ad-image"; the length
                // test guards the 16-character Substring.
                string[] paragraphsList = pageData.Split(new string[] {"<div"}, System.StringSplitOptions.None);
                List<string> gamesList = new List<string>();

                for(int i = 1; i < paragraphsList.Length; i++) {
                    if(testString(paragraphsList[i]).Length > 16 && testString(paragraphsList[i]).Substring(0, 16) == "class=\"ad-image\"") {
                        gamesList.Add(paragraphsList[i]);
                    }
                }

                // The list is walked backwards here and again when the final list is built, so
                // page order is restored: games A, B, C become C, B, A, then A, B, C.
                for(int i = (gamesList.Count - 1); i >= 0; i--) {

                    URLGame temp_url_game = new URLGame();

                    // Pieces beginning with "p>" give the name and then the description. Pieces
                    // beginning with http, cut at the first quote, give the image URL and then the
                    // link. So the image source must appear before the href in the markup.
                    string[] elementsList = gamesList[i].Split(new string[] { "<", "href=\"", "img src=\""}, System.StringSplitOptions.None);

                    for(int j = 1; j < elementsList.Length; j++) {
                        if(testString(elementsList[j]).Length > 2) {
                            if(testString(elementsList[j]).Substring(0, 2) == "p>") {
                                if(temp_url_game.name == string.Empty) {
                                    temp_url_game.name = elementsList[j].Substring(2, (elementsList[j].Length - 2));
                                }
                                else if(temp_url_game.description == string.Empty) {
                                    temp_url_game.description = elementsList[j].Substring(2, (elementsList[j].Length - 2));
                                }
                            }
                            if(testString(elementsList[j]).Length > 4 && testString(elementsList[j]).Substring(0, 4) == "http") {
                                int lendex = elementsList[j].IndexOf('"');
                                if(temp_url_game.image_url == string.Empty) {
                                    temp_url_game.image_url = elementsList[j].Substring(0, lendex);
                                }
                                else if(temp_url_game.link == string.Empty) {
                                    temp_url_game.link = elementsList[j].Substring(0, lendex);
                                }
                            }
                        }
                    }

                    // Entries missing any of the four text fields are dropped before any image is
                    // requested.
                    if(temp_url_game.name != string.Empty && temp_url_game.description != string.Empty && temp_url_game.image_url != string.Empty && temp_url_game.link != string.Empty) {
                        retrievedGames.Add(temp_url_game);
                    }
                }
            }
         
        }
        catch (Exception) {
            Debug.Log ("Failed to read url data");
            moreGamesEnabled = false;
        }
		
        // Images download one after another, one per yield, so the total wait is the sum of all
        // downloads.
        WWW[] textureLocations = new WWW[retrievedGames.Count];
        for (int i = 0; i < retrievedGames.Count; i++) {
            try {
                textureLocations [i] = new WWW (retrievedGames [i].image_url);
            }
            catch (Exception) {
                Debug.Log ("Failed to read texture data");
                moreGamesEnabled = false;
            }
            yield return textureLocations [i];
            try {
                // If reading the texture throws, image stays null and the entry is dropped below.
                retrievedGames [i].image = textureLocations [i].texture;
            }
            catch (Exception) {
                Debug.Log ("Failed to apply strings and texture");
                moreGamesEnabled = false;
            }
        }

        try {
            List<URLGame> finalGamesList = new List<URLGame>();

            for(int i = retrievedGames.Count - 1; i >= 0; i--) {
                // The Unity object test on image is false for a null or destroyed texture, so
                // entries without an image are excluded.
                if(retrievedGames[i].name != string.Empty &&
                    retrievedGames[i].description != string.Empty &&
                    retrievedGames[i].image_url != string.Empty &&
                    retrievedGames[i].link != string.Empty &&
                    retrievedGames[i].image) {
                    finalGamesList.Add(retrievedGames[i]);
                }
            }

            if(finalGamesList.Count > 0) {
                int arraySize = finalGamesList.Count;

                if(finalGamesList.Count > moreGamesViewArray.Length) {
                    arraySize = moreGamesViewArray.Length;
                }

                gameLinks = new string[arraySize];
			
                for(int i = 0; i < moreGamesViewArray.Length; i++) {
                    if(i < finalGamesList.Count) {
                        moreGamesViewArray[i].gameName.text = finalGamesList[i].name;
                        moreGamesViewArray[i].gameDescription.text = finalGamesList[i].description;
                        moreGamesViewArray[i].gameImage.mainTexture = finalGamesList[i].image;
                        gameLinks[i] = finalGamesList[i].link;
                    } else {
                        moreGamesViewArray[i].gameView.SetActive(false);
                        moreGamesViewArray[i].gameViewSeperator.SetActive(false);
                    }
                }

                // Height grows with the clamped count of shown games.
                moreGamesBackground.height = MOREGAMES_BACKGROUND_BASE_SIZE + (arraySize * MOREGAMES_BACKGROUND_GAME_INDENT);
                URLParser.MoreGamesLinks = gameLinks;
                moreGamesEnabled = true;
            }
        } catch (Exception) {
            Debug.Log("Failed to populate or use final list");
            moreGamesEnabled = false;
        }
    }

    /// <summary>
    /// Empty strings mark fields that have not been found yet; the parse fills each one only once.
    /// </summary>
    private class URLGame
    {
        public string name = string.Empty;
        public string description = string.Empty;
        public string link = string.Empty;
        public string image_url = string.Empty;
        public Texture image;
    }

    private class URLStream
    {
        public string name = string.Empty;
        public string link = string.Empty;
    }

    /// <summary>
    /// Returns a lowercased, trimmed copy for case-insensitive prefix tests; extracted values are
    /// still cut from the original string.
    /// </summary>
    private string testString(string normalString){
        return normalString.ToLower().Trim();
    }

}
