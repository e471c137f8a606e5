/*
 * Runs the lobby scene. Awake restores the sound settings and favourites from PlayerPrefs and
 * wires each GameDetail's buttons. Filters or the favourites view then decide which game tiles
 * show in the scroll grid. Picking a game stores it in selectedDetail and asks GameController for
 * a token. OnReceiveGameToken routes by gameId: to a web page (saved under GameUrl before scene 2
 * loads), to a local scene, or to an asset-bundle download whose progress arrives through
 * UpdateDownloadPercentage and CompleteDownload. PlayerPrefs keys BackFromFish, Scroll,
 * IsHightLight and the per-game HightlightGame keys carry lobby state across a trip into a game
 * and back.
 */
using System;
using System.IO;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GSLibrary.Game.Bundle;

namespace FenriNix
{
	public class LobbyManager : MonoBehaviour
	{
        // Attributions
        public GameController controller;
		public Text credit1Txt;
		public Text credit2Txt;
		public Text nameTxt;
        public Information informationPanel;
        public GameObject loading;

        // Game List
		public ScrollRectPage gameListPage;
		/// <summary>
		/// Every tile in the lobby. The array order fixes the index LoadGame takes. Each entry's
		/// gameId, gameCode and gameArr together form its favourite key in PlayerPrefs.
		/// </summary>
		public GameDetail[] gameDetails;
        /// <summary>
        /// Set when a game is requested and read back in OnReceiveGameToken, because the token
        /// reply does not name a game. A second request before the reply overwrites it.
        /// </summary>
        public GameDetail selectedDetail;

        // Panels
        public GameObject loginPage;
        public GameObject registerPage;
        public GameObject settingPanel;
        public Button settingBtn;
        public Button logoutBtn;
        public GameObject suggestionPanel;
        public Button suggestionBtn;
        public Text jackpotTxt;
        /// <summary>
        /// Value shown in jackpotTxt; UpdateJackpotAmount adds one to it on each call.
        /// </summary>
        public float amount;
        public Animator runningTxtAnim;
        public Text runningTxt;
        public string[] tips;
        /// <summary>
        /// Index of the next tip RunText shows; it wraps to 0 after the last tip.
        /// </summary>
        public int countTips;

        /// <summary>
        /// Inspector-editable description of one lobby tile and how to launch it. gameDownloadUrl
        /// serves as a bundle URL or as part of a web address, depending on gameId.
        /// CompleteDownload sets doneDownload, and only in memory.
        /// </summary>
        [System.Serializable]
        public class GameDetail {
            public string name;
            public string gameDownloadUrl = String.Empty;
            public int gameId;
            public string gameCode = String.Empty;
            public Button gameButton;
            public string scene = "SM_AC_FishScene";
            public bool doneDownload;
            public int version;
            public Image downloadImg;
            public GameObject downloadButton;
            public Button highLightBtn;
            public string gameArr = "0";
            public GameType gameType;
            public GameObject maintenanceMode;
        }

        /// <summary>
        /// PerformFilter compares the enum value plus one with its filter, so slot=1, table=2,
        /// arcade=3, live=4, and 0 means all. PerformFilterPlayerNum compares the raw value with no
        /// offset.
        /// </summary>
        public enum GameType { slot, table, arcade, live};

        // Audio
        public GameObject[] sfxOnOff;
        public GameObject[] musicOnOff;
        public AudioClip bgm;
        AudioSource source;

        // Others
        public BundleDownloadManager downloadManager;
        public RectTransform scrollObj;
        public SuggestionManager suggestM;
        public void EnableSuggestion() {
            suggestM.EnableSuggestion(nameTxt.text);
        }

		/// <summary>
		/// Restarts playback only when a different clip is passed, so a repeated call with the
		/// current clip leaves it playing. Volume comes from the stored MusicV flag: 1 plays at
		/// full volume and 0 is silent.
		/// </summary>
		void PlayMusic(AudioClip a)
		{
			source = GetComponent<AudioSource>();
			if (source.clip != a)
			{
				source.clip = a;
				source.ignoreListenerVolume = true;
				source.volume = PlayerPrefs.GetInt("MusicV");
				source.loop = true;
				source.Play();
			}
		}
    	/// <summary>
    	/// Flips MusicV between 1 and 0, swaps the indicators and applies the flag straight to the
    	/// AudioSource volume. This relies on source having been fetched in Awake.
    	/// </summary>
    	public void SetMusic()
		{
			var musicStatus = PlayerPrefs.GetInt("MusicV");
			if (musicStatus == 1)
			{
				musicStatus = 0;
				if (musicOnOff.Length > 0)
				{
					musicOnOff[0].SetActive(false);
					musicOnOff[1].SetActive(true);
				}
			}
			else
			{
				musicStatus = 1;
				if (musicOnOff.Length > 0)
				{
					musicOnOff[1].SetActive(false);
					musicOnOff[0].SetActive(true);
				}
			}
			source.volume = musicStatus;
			PlayerPrefs.SetInt("MusicV", musicStatus);
		}
		/// <summary>
		/// Same toggle for SfxV, but it only stores the flag and swaps the indicators. No audio
		/// source is touched here, so effect playback has to read SfxV itself.
		/// </summary>
		public void SetSfx()
		{
			var sfxStatus = PlayerPrefs.GetInt("SfxV");
			if (sfxStatus == 1)
			{
				sfxStatus = 0;
				if (sfxOnOff.Length > 0)
				{
					sfxOnOff[0].SetActive(false);
					sfxOnOff[1].SetActive(true);
				}
			}
			else
			{
				sfxStatus = 1;
				if (sfxOnOff.Length > 0)
				{
					sfxOnOff[1].SetActive(false);
					sfxOnOff[0].SetActive(true);
				}
			}
			PlayerPrefs.SetInt("SfxV", sfxStatus);
		}
        /// <summary>
        /// InvokeRepeating in Awake calls this after 6 s and then every 7 s. With three tips the
        /// order is 0, 1, 2, 0 and so on. An empty tips array throws.
        /// </summary>
        public void RunText()
        {
            runningTxt.text = tips[countTips];
            countTips++;
            if(countTips >= tips.Length)
            {
                countTips = 0;
            }
        }

        string playerName;

        public void GetBundleVersion(JSONNode node) {
        }

        void Awake()
        {
            // GetInt returns 0 for a missing key, so First is 0 only when it was never written.
            // Sound and music therefore default to on once, and later choices are kept.
            if (PlayerPrefs.GetInt("First") == 0)
            {
                PlayerPrefs.SetInt("First", 1);
                PlayerPrefs.SetInt("SfxV", 1);
                PlayerPrefs.SetInt("MusicV", 1);
            }
            source = GetComponent<AudioSource>();

			var musicStatus = PlayerPrefs.GetInt("MusicV");
			if (musicStatus == 0)
			{
				if (musicOnOff.Length > 0)
				{
					musicOnOff[0].SetActive(false);
					musicOnOff[1].SetActive(true);
				}
			}
			else
			{
				if (musicOnOff.Length > 0)
				{
					musicOnOff[1].SetActive(false);
					musicOnOff[0].SetActive(true);
				}
			}
			var sfxStatus = PlayerPrefs.GetInt("SfxV");
			if (sfxStatus == 0)
			{
				if (sfxOnOff.Length > 0)
				{
					sfxOnOff[0].SetActive(false);
					sfxOnOff[1].SetActive(true);
				}
			}
			else
			{
				if (sfxOnOff.Length > 0)
				{
					sfxOnOff[1].SetActive(false);
					sfxOnOff[0].SetActive(true);
				}
			}
            for (int i = 0; i < gameDetails.Length; i++)
            {
                // Copied into a local so that each lambda captures its own GameDetail. Capturing
                // the loop variable i would give every button the same final index.
                GameDetail game = gameDetails[i];
                gameDetails[i].gameButton.onClick.AddListener(() => OnRequestGameToken(game));
				gameDetails[i].highLightBtn.onClick.AddListener(() => OnClickHighLight(game));
            }
            settingBtn.onClick.AddListener(() => OnOffSettingPage());
            suggestionBtn.onClick.AddListener(() => OnOffSuggestionPanel());
            logoutBtn.onClick.AddListener(() => Logout());

            // BackFromFish is 1 after coming back from a game, and Logout clears it. Tile
            // visibility is rebuilt from the favourite keys only when the favourites view was
            // active (IsHightLight 1).
            if(PlayerPrefs.GetInt("BackFromFish") == 1)
            {
                int isHighlight = PlayerPrefs.GetInt("IsHightLight"); 
                for (int i = 0; i < gameDetails.Length; i++)
                {                    
                    if (isHighlight == 1)
                    {
                        // Favourite key, for example gameId 7, gameCode "ab" and gameArr "0" give
                        // HightlightGame7ab0.
                        string identify = "HightlightGame" + gameDetails[i].gameId + gameDetails[i].gameCode + gameDetails[i].gameArr;
                        int isEnable = PlayerPrefs.GetInt(identify);
                        if (isEnable == 1)
                        {
                            gameDetails[i].gameButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            gameDetails[i].gameButton.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        gameDetails[i].gameButton.gameObject.SetActive(true);

                    }
                }
                // Restores the horizontal offset that OnReceiveGameToken saved before leaving the
                // lobby.
                scrollObj.localPosition = new Vector3(PlayerPrefs.GetFloat("Scroll"), scrollObj.localPosition.y, 0f);
            }

            SetGameFilterButton(gameFilterButtons[0]);
            // selectedFilter starts at 0, so this call keeps it at 0, clears IsHightLight and
            // makes every tile visible. Filter 0 leaves the scroll position untouched.
            FilterAllGame(0);
            InvokeRepeating("RunText",6f,7f);
            CheckAllHightLight();
        }

        void Update() {

        }

        /// <summary>
        /// Index-based entry point for UI events. It requests the token and also flips that tile's
        /// favourite flag through OnClickHighLight.
        /// </summary>
        public void LoadGame(int i) {
            GameDetail game = gameDetails[i];
            OnRequestGameToken(game);
			OnClickHighLight(game);
        }

		/// <summary>
		/// Expects a JSON object keyed by GameDetail.name. A game whose value is not "1", including
		/// a missing key, gets the maintenance overlay and loses all click listeners, the launch
		/// listener from Awake among them. When the value returns to "1", only the overlay is
		/// hidden and the removed listeners stay removed. Games without a maintenanceMode object
		/// are left as they are either way.
		/// </summary>
		public void UpdateAllGameThumnail(string txt)
		{
            JSONNode data = JSON.Parse(txt);
            for(int i = 0; i < gameDetails.Length; i++)
			{
                if(data[gameDetails[i].name] != "1")
                {
                    if(gameDetails[i].maintenanceMode != null)
                    {
                        gameDetails[i].maintenanceMode.SetActive(true);
                        gameDetails[i].maintenanceMode.GetComponentInChildren<Text>().text = "Maintenance Break";
                        gameDetails[i].gameButton.onClick.RemoveAllListeners();
                    }
                }
                else
                {
                    if(gameDetails[i].maintenanceMode != null)
                    {
                        gameDetails[i].maintenanceMode.SetActive(false);
                    }
                }
            }
			// Restarted after every visibility change here, in EnableHighLight and in both filter
			// methods.
			StartCoroutine(gameListPage.RefreshToggleCount());
        }

        /// <summary>
        /// Favourites view: shows only the tiles whose HightlightGame key is 1 and counts them. It
        /// turns on highLightMessage when none are marked and switches the grid to small icons.
        /// </summary>
        public void EnableHighLight() 
        {
            int test = 1;
            int countGame = 0;
            for(int i = 0; i < gameDetails.Length; i++)
			{
                if(test == 1)
                {
                    string identify = "HightlightGame" + gameDetails[i].gameId + gameDetails[i].gameCode + gameDetails[i].gameArr;
                    int isEnable = PlayerPrefs.GetInt(identify);
                    if(isEnable == 1)
                    {
                        countGame += 1;
                        gameDetails[i].gameButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        gameDetails[i].gameButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    gameDetails[i].gameButton.gameObject.SetActive(true);
                }
            }
            if(countGame == 0 && test == 1)
            {
                if (highLightMessage != null)
                {
                    highLightMessage.SetActive(true);
                }
            }
            else
            {
                if (highLightMessage != null)
                {
                    highLightMessage.SetActive(false);
                }
            }

            SetGameIconSize(IconType.Small);

            StartCoroutine(gameListPage.RefreshToggleCount());
        }

        /// <summary>
        /// The first child of each highlight button is its marker. It mirrors the saved flag: 0
        /// hides it and any other value shows it.
        /// </summary>
        public void CheckAllHightLight() 
        {            
            for(int i = 0; i < gameDetails.Length; i++)
			{
                string identify = "HightlightGame" + gameDetails[i].gameId + gameDetails[i].gameCode + gameDetails[i].gameArr;
                int isEnable = PlayerPrefs.GetInt(identify);
                if (isEnable == 0)
                {
                    gameDetails[i].highLightBtn.gameObject.transform.GetChild(0).gameObject.SetActive(false);
                }
                else { 
                    gameDetails[i].highLightBtn.gameObject.transform.GetChild(0).gameObject.SetActive(true);
                }           
            }
        }

        /// <summary>
        /// Flips the saved flag between 0 and 1 and the marker with it. Tile visibility does not
        /// change here, so an open favourites view only updates on the next EnableHighLight.
        /// </summary>
        public void OnClickHighLight(GameDetail game)
		{
			string identify = "HightlightGame" + game.gameId + game.gameCode + game.gameArr;
			int isEnable = PlayerPrefs.GetInt(identify);
            if (isEnable == 0)
            {
                PlayerPrefs.SetInt(identify, 1);
                game.highLightBtn.gameObject.transform.GetChild(0).gameObject.SetActive(true);
            }
            else { 
                PlayerPrefs.SetInt(identify, 0);
                game.highLightBtn.gameObject.transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Matches tiles by id string and code. The overlay fill shrinks as the download grows: 25
        /// percent gives (100-25)/100f = 0.75, and 100 gives 0. The subtraction is done in integers
        /// before the float division.
        /// </summary>
        public void UpdateDownloadPercentage(BundleRoomModel room, int percent)
        {
            for (int i = 0; i < gameDetails.Length; i++)
            {
                if (gameDetails[i].gameId.ToString() == room.id && gameDetails[i].gameCode == room.code)
                {
                    gameDetails[i].downloadImg.fillAmount = (100 - percent) / 100f;
                }
            }
        }

        /// <summary>
        /// Hides the progress overlay and the download button and sets doneDownload.
        /// OnReceiveGameToken checks that flag before loading a cached scene directly.
        /// </summary>
        public void CompleteDownload(BundleRoomModel room)
        {
            for (int i = 0; i < gameDetails.Length; i++)
            {
                if (gameDetails[i].gameId.ToString() == room.id && gameDetails[i].gameCode == room.code)
                {
                    gameDetails[i].downloadImg.gameObject.SetActive(false);
                    gameDetails[i].downloadButton.SetActive(false);
                    gameDetails[i].doneDownload = true;
                }
            }
        }

        public JackpotDataManager jpManager;
        /// <summary>
        /// Runs after all Awake calls. jpManager stays null if no JackpotDataManager exists in the
        /// scene.
        /// </summary>
        void Start() {
            jpManager = GameObject.FindObjectOfType<JackpotDataManager>();
        }
        void UpdateJackpotAmount()
        {
            amount += 1;
            // Groups thousands with the current culture's separator and always prints at least one
            // digit, so 1234567 becomes 1,234,567 and 0 stays 0.
            jackpotTxt.text = amount.ToString("###,###,###,##0");
        }

        public void OnOffSettingPage()
        {
            // Uses activeInHierarchy, so while a parent is inactive the panel reads as closed and
            // gets set active. The suggestion toggle below uses activeSelf instead.
            if (settingPanel.activeInHierarchy)
            {
                settingPanel.SetActive(false);
            }
            else { 
                settingPanel.SetActive(true);
            }
        }

        public void OnOffSuggestionPanel()
        {
            suggestionPanel.SetActive(!suggestionPanel.activeSelf);
        }

        /// <summary>
        /// Clearing BackFromFish stops LoginManager.Start from logging in automatically. Scene
        /// index 1 is then loaded.
        /// </summary>
        public void Logout()
        {
            PlayerPrefs.SetInt("BackFromFish", 0);
            SceneManager.LoadScene(1);
        }

        public void OpenLoginPage() {
            loginPage.SetActive(true);
        }

        public void CloseLoginPage()
        {
            loginPage.SetActive(false);
        }

        public void OpenRegisterPage() {
            registerPage.SetActive(true);
        }

        public void CloseRegisterPage() {
            registerPage.SetActive(false);
        }

        public GameObject highLightMessage;
		/// <summary>
		/// The name and credit text fields are optional, but informationPanel is always written.
		/// credit1 is formatted with the default double ToString.
		/// </summary>
		public void OnSuccessReceiveLobbyInfo(string _name, double credit1)
		{
			playerName = _name;
			if (nameTxt != null)
			{
				nameTxt.text = playerName;
			}
			if (credit1Txt != null)
			{
				credit1Txt.text = credit1.ToString();
			}

            informationPanel.SetInformation(_name, credit1.ToString());
        }

		public string jpToken;
        /// <summary>
        /// Keeps the jackpot token and hands it to the jackpot manager found in Start.
        /// </summary>
        public void OnSuccessReceiveSessionInfo(string token)
        {
            jpToken = token;
            jpManager.InitGame(token);
        }


		/// <summary>
		/// Overload that passes the id and a fixed second argument straight to the controller. It
		/// skips selectedDetail and the loading overlay.
		/// </summary>
		public void OnRequestGameToken(int id)
		{
			controller.OnRequestGameToken(id, "20");
		}

		/// <summary>
		/// Shows the loading overlay and remembers the game. gameId 40 skips the controller and
		/// calls OnReceiveGameToken at once with a fixed token. Other ids ask the controller with
		/// their gameId and gameCode.
		/// </summary>
		public void OnRequestGameToken(GameDetail game)
		{
            loading.SetActive(true);
            selectedDetail = game;
            if (game.gameId == 40)
            {
                OnReceiveGameToken("123");
                return;
            }
            controller.OnRequestSelectGameToken(game.gameId, game.gameCode);
        }

        /// <summary>
        /// Waits until the cache system is ready, then loads through the cache. The request uses
        /// the URL with the version appended as a query and cache version 0. Only a streamed-scene
        /// bundle leads to loading model.scene.
        /// </summary>
        IEnumerator LoadBundle(BundleRoomModel model)
        {
            while (!Caching.ready)
            {
                yield return null;
            }

            WWW www = WWW.LoadFromCacheOrDownload(model.url + "?" + model.version, 0);
            yield return www;

            AssetBundle bundle = www.assetBundle;
            if (bundle.isStreamedSceneAssetBundle)
            {
                www.Dispose();
                SceneManager.LoadScene(model.scene);
            }
        }

        BundleDownloadManager mydownload;

        public GameObject uniWebPrefab;
        public bool isCreate;
        /// <summary>
        /// Two-flag handshake for gameId 118. The launch URL opens only after both the game token
        /// and the session token from OnSuccessReceiveSessionInfo2 have arrived. Whichever arrives
        /// second appends jpToken if it is still missing, and opens the URL.
        /// </summary>
        public bool isWaitingToken;
        public bool isWaitingJP;
        /// <summary>
        /// isCreate allows only one web view at a time. The close callback and a backlobby message
        /// both destroy it and clear the flag, so a later call can create a new one.
        /// </summary>
        public void CreateUniWeb()
        {
            if (isCreate) return;
            isCreate = true;
            GameObject insObj = GameObject.Instantiate(uniWebPrefab);
            UniWebView web = insObj.GetComponentInChildren<UniWebView>();
            web.OnPageFinished += OnFinishLoadPage;
            web.OnShouldClose += OnShouldClose;
            uniWeb = insObj;
            web.Load("http://game.casino-portal.example/st/public/login2", false, null);
            web.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            web.OnMessageReceived += (view, message) =>
            {
                if (message.Path.Equals("backlobby"))
                {
                    GameObject.Destroy(web.gameObject);
                    isCreate = false;
                }
            };
        }

        /// <summary>
        /// isWaitingJP is set before the check, so the URL opens exactly when the game token is
        /// already waiting. In that case extUrl was built without jpToken, and it is appended here.
        /// </summary>
        public void OnSuccessReceiveSessionInfo2(string token)
        {
            jpToken = token;
            isWaitingJP = true;
            if (isWaitingToken)
            {
                extUrl += "&jpToken=" + jpToken;
            }

            if (isWaitingJP && isWaitingToken)
            {
                OpenInternalLink(extUrl);
            }
        }

        /// <summary>
        /// Cleans up the jackpot manager, then saves the token and the current scroll offset, which
        /// Awake restores after the return trip. It then routes on selectedDetail.gameId. The
        /// listed ids, and ids from 253 up, open a web page through OpenInternalLink. Every other
        /// id loads a Unity scene, either from the build or from an asset bundle.
        /// </summary>
        public void OnReceiveGameToken(string token, string playerId = null)
        {
            if (jpManager != null)
            {
                jpManager.CleanUp();
            }
            PlayerPrefs.SetString("GameToken", token);
            GameDetail game = selectedDetail;
            PlayerPrefs.SetFloat("Scroll", scrollObj.localPosition.x);
            if (game.gameId == 31)
            {
                string url = game.gameDownloadUrl + "?r=" + UnityEngine.Random.Range(0f, 1f) + "&gameToken=" + token + "&loginToken=" + playerId;
                extUrl = url;
                OpenInternalLink(extUrl);
            }
            else if (game.gameId == 32)
            {
                string url = "https://203.0.113.10:8480/fs/secure/game/h5oceanking3/index.html" + "?r=" + UnityEngine.Random.Range(0f, 1f) + "&gameToken=" + token;
                OpenInternalLink(url);
            }
            else if (game.gameId == 34)
            {
                string url = game.gameDownloadUrl + "?r=" + UnityEngine.Random.Range(0f, 1f) + "&loginToken=" + token;
                OpenInternalLink(url);
            }
            else if (game.gameId == 40)
            {
                
                string url = "https://games.slot-portal.example/st/secure/mobile/ionlivecasino/index.html";
                Debug.Log(url);
                OpenInternalLink(url);
            }
            else if (game.gameId == 118)
            {
                // For 118 the URL waits in extUrl. It opens here only if the session token arrived
                // first; otherwise OnSuccessReceiveSessionInfo2 appends jpToken and opens it.
                string url = "https://games.slot-portal.example/st/public/test3/index.html?g=" + game.gameDownloadUrl + "&p=YOUR_PARTNER_CODE&u=" + playerId + "&t=" + token + "&ak=YOUR_API_KEY&m=0&sfp=1&lsd=1&cr=THB&dn=0.1&mc=2&dh=1";
                extUrl = url;
                if (isWaitingJP)
                {
                    extUrl += "&jpToken=" + jpToken;
                }
                isWaitingToken = true;
                if (isWaitingJP && isWaitingToken)
                {
                    OpenInternalLink(extUrl);
                }
            }
            else if (game.gameId == 21)
            {
                string url = game.gameDownloadUrl + "?token=" + token + "&type=live&mobile=1";
                OpenInternalLink(url);
            }
            else if(game.gameId >= 253)
            {
                // From id 253 up, the token value itself is the address that gets opened.
                OpenInternalLink(token);
            }
            else
            {
                if (loadLocal)
                {
                    SceneManager.LoadSceneAsync(selectedDetail.scene);
                }
                else
                {
                    if (downloadManager != null)
                    {
                        BundleRoomModel room = new BundleRoomModel();
                        room.id = game.gameId.ToString();
                        room.code = game.gameCode;
                        room.url = game.gameDownloadUrl;
                        room.scene = game.scene;
                        // The version comes from the controller by game name. Caching is checked
                        // for the URL at that version.
                        room.version = controller.GetVersion(game.name);
                        if (Caching.IsVersionCached(room.url, room.version))
                        {
                            // Cached and already marked done in this session loads the scene
                            // directly. Cached but not marked done hands loading to the download
                            // manager.
                            if (game.doneDownload)
                            {
                                SceneManager.LoadSceneAsync(selectedDetail.scene);
                            }
                            else
                            {
                                StartCoroutine(downloadManager.LoadAssetBundleFor(room));
                            }
                        }
                        else
                        {
                            // Not cached: hides the loading overlay, shows a full progress overlay
                            // that UpdateDownloadPercentage drains, and queues the download. The
                            // game does not open now; a later tap opens it once CompleteDownload
                            // has run.
                            loading.SetActive(false);
                            game.downloadImg.gameObject.SetActive(true);
                            game.downloadImg.fillAmount = 1;
                            downloadManager.AddToDownload(room);
                        }
                    }
                }
            }
        }

        void OnDisable()
        {
        }

        public void OpenExternalLink(string url) {
            Application.OpenURL(url);
        }


        /// <summary>
        /// Passes the URL across the scene change through the GameUrl PlayerPrefs key, then loads
        /// build index 2.
        /// </summary>
        public void OpenInternalLink(string url)
        {
            PlayerPrefs.SetString("GameUrl", url);
            SceneManager.LoadScene(2);
        }

        /// <summary>
        /// Web view callback. Once the page finishes, it hides the loading overlay and shows the
        /// view, whatever the status code.
        /// </summary>
        public void OnFinishLoadPage(UniWebView web, int statusCode, string url)
        {
            loading.SetActive(false);
            web.Show(false, UniWebViewTransitionEdge.None, 0.4f);
        }

        /// <summary>
        /// Destroys the instantiated prefab and clears isCreate so CreateUniWeb can build a new
        /// one, then returns false to the web view.
        /// </summary>
        public bool OnShouldClose(UniWebView webView)
        {
            Destroy(uniWeb);
            isCreate = false;
            return false;
        }
        
        public GameObject uniWeb;
        public bool loadLocal;
        public enum IconType { Big, Small}

		int selectedFilter;
		/// <summary>
		/// Tapping the active filter again returns to 0 (all games), so 2 then 2 ends at 0 and 2
		/// then 3 ends at 3. Reaching 0 also clears IsHightLight, so a later return from a game
		/// does not rebuild the favourites view.
		/// </summary>
		public void FilterAllGame(int filter)
		{
			if (selectedFilter == filter)
			{
				selectedFilter = 0;
			}
			else
			{
				selectedFilter = filter;
			}
			if (selectedFilter == 0)
			{
				PlayerPrefs.SetInt("IsHightLight", 0);
			}
			PerformFilter(selectedFilter);
		}

		/// <summary>
		/// Shows the tiles whose GameType plus one equals the filter, or all tiles for 0; filter 3
		/// shows only arcade tiles. The scroll offset is set 0.05 s later through LeanTween.
		/// Filters 1 to 4 each have a fixed x offset, and 0 keeps the current one.
		/// </summary>
		public void PerformFilter(int filter)
		{
            for (int i = 0; i < gameDetails.Length; i++)
			{
				var gameType = (int)gameDetails[i].gameType;
				if ((gameType + 1) == filter ||filter == 0)
				{
					gameDetails[i].gameButton.gameObject.SetActive(true);
				}
				else
				{
					gameDetails[i].gameButton.gameObject.SetActive(false);
				}
			}

            LeanTween.delayedCall(gameObject, 0.05f, () => 
			{
				if (filter == 1)
				{
					scrollObj.localPosition = new Vector3(-358f, scrollObj.localPosition.y, 0);
				}
				else if (filter == 2)
				{
					scrollObj.localPosition = new Vector3(-184f, scrollObj.localPosition.y, 0);
				}
				else if (filter == 3)
				{
					scrollObj.localPosition = new Vector3(-267f, scrollObj.localPosition.y, 0);
				}
                else if (filter == 4)
				{
					scrollObj.localPosition = new Vector3(0f, scrollObj.localPosition.y, 0);
				}
			});

            // Filtered views switch the grid back to big icons.
            SetGameIconSize(IconType.Big);
            StartCoroutine(gameListPage.RefreshToggleCount());
		}

        /// <summary>
        /// Shows only the tiles whose raw GameType equals game, with no offset and no show-all
        /// value, so 0 shows slot tiles.
        /// </summary>
        public void PerformFilterPlayerNum(int game)
		{
            for (int i = 0; i < gameDetails.Length; i++)
			{
				var gameType = (int)gameDetails[i].gameType;
                gameDetails[i].gameButton.gameObject.SetActive(game == gameType);
            }

            SetGameIconSize(IconType.Big);
            StartCoroutine(gameListPage.RefreshToggleCount());
		}

        public ScrollRect scoller;
        /// <summary>
        /// Ascending normalized positions where pages begin. Both arrow buttons jump 0.01 past the
        /// neighbouring entry.
        /// </summary>
        public float[] pagenumlist;
        /// <summary>
        /// Scans from the right for the first page start below the current position. With [0, 0.5,
        /// 1] at 0.7, i=2 finds 0.5 &lt; 0.7 and sets 0.49.
        /// </summary>
        public void ClickLeftButton()
        {
            for (int i = pagenumlist.Length - 1; i > 0 ; i--) 
            {
                if(scoller.horizontalNormalizedPosition > pagenumlist[i-1])
                {
                    scoller.horizontalNormalizedPosition = pagenumlist[i-1] - 0.01f;
                    break;
                }
            }
        }

        /// <summary>
        /// Scans from the left for the first page start above the current position. With [0, 0.5,
        /// 1] at 0.3, i=0 finds 0.3 &lt; 0.5 and sets 0.51.
        /// </summary>
        public void ClickRightButton()
        {
            for (int i = 0; i < pagenumlist.Length - 1; i++) 
            {
                if(scoller.horizontalNormalizedPosition < pagenumlist[i+1])
                {
                    scoller.horizontalNormalizedPosition = pagenumlist[i+1] + 0.01f;
                    break;
                }
            }
        }

        public string extUrl = string.Empty;

        [SerializeField]
        private Button openGameFilterButton;

        /// <summary>
        /// Entry i pairs with gameFilterColor[i] and with the i-th child of openGameFilterButton,
        /// so the list can hold at most six buttons. Awake selects entry 0.
        /// </summary>
        [SerializeField]
        private List<Button> gameFilterButtons = new List<Button>();

        [SerializeField]
        private Animator gameFilterRoot;

        private List<Color> gameFilterColor = new List<Color>()
        {
            new Color(251/255f, 1/255f, 119/255f),
            new Color(251/255f, 228/255f, 73/255f),
            new Color(73/255f, 255/255f, 146/255f),
            new Color(209/255f, 137/255f, 255/255f),
            new Color(251/255f, 164/255f, 73/255f),
            new Color(76/255f, 228/255f, 255/255f),
        };

        private bool gameFilterRootIsOpen = false;

        /// <summary>
        /// Plays On or Off from the tracked flag and then flips the flag. The animator's actual
        /// state is never read.
        /// </summary>
        public void SwitchGameFilterRoot()
        {
            gameFilterRoot.Play(gameFilterRootIsOpen ? "Off" : "On");
            gameFilterRootIsOpen = !gameFilterRootIsOpen;
        }

        /// <summary>
        /// Buttons are matched by reference. The selected one gets its palette colour on text and
        /// image; its matching child icon on the open button is shown and becomes that button's
        /// target graphic. All other buttons turn white, and the filter menu closes.
        /// </summary>
        public void SetGameFilterButton(Button selectButton)
        {
            var i = 0;
            foreach (var button in gameFilterButtons)
            {
                var result = button == selectButton;
                var text = button.transform.Find("Text").GetComponent<Text>();
                var buttonImg = openGameFilterButton.transform.GetChild(i).GetComponent<Image>();

                if (result)
                {
                    text.color = gameFilterColor[i];
                    button.image.color = gameFilterColor[i];
                    buttonImg.gameObject.SetActive(true);
                    openGameFilterButton.targetGraphic = buttonImg;
                }
                else
                {
                    text.color = Color.white;
                    button.image.color = Color.white;
                    buttonImg.gameObject.SetActive(false);
                }

                i++;
            }

            gameFilterRoot.Play("Off");
            gameFilterRootIsOpen = false;
        }

        /// <summary>
        /// Returns early when the size has not changed. iconType starts at Big, so a first Big call
        /// leaves the grid alone. Big uses 270x380 cells in one row and Small uses 230x220 in two
        /// rows; the row count is set only for a row-constrained grid. Each tile's Icon child
        /// switches between its BigIcon and SmallIcon children.
        /// </summary>
        public void SetGameIconSize(IconType type)
        {
            if (iconType == type) return;
            iconType = type;

            var grid = scrollObj.GetComponent<GridLayoutGroup>();

            switch (type)
            {
                case IconType.Big:
                    grid.cellSize = new Vector2(270f, 380f);
                    if (grid.constraint == GridLayoutGroup.Constraint.FixedRowCount)
                    {
                        grid.constraintCount = 1;
                    }
                    break;
                case IconType.Small:
                    grid.cellSize = new Vector2(230f, 220f);
                    if (grid.constraint == GridLayoutGroup.Constraint.FixedRowCount)
                    {
                        grid.constraintCount = 2;
                    }
                    break;
            }

            foreach (var gameDetail in gameDetails)
            {
                var icon = gameDetail.gameButton.transform.Find("Icon");
                if (icon)
                {
                    icon.Find("BigIcon").gameObject.SetActive(type == IconType.Big);
                    icon.Find("SmallIcon").gameObject.SetActive(type == IconType.Small);
                }
            }
        }

        private IconType iconType = IconType.Big;
    }
}
