/*
 * Login screen. Start sets the screen and the language, refills the remembered username and
 * password, and after a return from a game logs in again instead of showing the form.
 * OnRequestLogin stores the choices and passes the credentials to GameController. OnSuccessLogin
 * switches to lobby music and hides this object.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

namespace FenriNix
{
	public class LoginManager : MonoBehaviour
	{
		public GameController controller;
		public InputField userInput;
		public InputField passInput;
        public GameObject gameUpdateProgress;
        public Text progressText;
        public string versionTxt = "1.0.0";
        private float downloadProgress = 0f;
        public Toggle rememberMe;
        public GameObject mainObj;
        public LobbyAudioManager am;
        public ChangeLanguageManager lm;

		bool signedIn;
		/// <summary>
		/// Static, so it lasts across scene loads within one run but is never written to
		/// PlayerPrefs.
		/// </summary>
		static string password;
		public bool SignedIn
		{
			get { return signedIn; }
		}

		void Start()
		{
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Screen.fullScreen = true;
            lm.SetLanguage(1);

            if (PlayerPrefs.GetInt("SaveId") == 1) {
				rememberMe.isOn = true;
				userInput.text = PlayerPrefs.GetString("UserName");
				passInput.text = password;
            }
            // Cleared right away, so the automatic login runs once per return.
            if (PlayerPrefs.GetInt("BackFromFish") == 1)
            {
                PlayerPrefs.SetInt("BackFromFish", 0);
                userInput.text = PlayerPrefs.GetString("UserName");
                passInput.text = password;
                OnRequestLogin();
            }
            else { 
            	mainObj.SetActive(true);
            	if(am != null)
            		am.PlayLoginBGM();
            }

            CheckVersion();
		}

		public void CheckVersion()
		{
            try {
				var url = "https://games.slot-portal.example/st/public/prod/android/version.txt";
			}
            catch (System.InvalidCastException e) {
                Debug.Log("Error Occur!!!");
            }
		}

		public void OnRequestLogin()
		{
			if (rememberMe.isOn)
                PlayerPrefs.SetInt("SaveId", 1);
			else                
                PlayerPrefs.SetInt("SaveId", 0);
			
			PlayerPrefs.SetString("UserName", userInput.text);
			password = passInput.text;
			controller.OnRequestLogin(userInput.text, passInput.text);
		}
        
		public void OnSuccessLogin()
		{
			if(am != null)
				am.PlayLobbyBGM();
			gameObject.SetActive(false);
			signedIn = true;
		}
	}
}
