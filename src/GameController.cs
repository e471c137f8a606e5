/*
 * Handles the player's requests to the game server. A login posts the credentials and keeps the
 * reply, then pushes name, credit and games to the lobby and asks for a session token. Game token
 * requests send the session with the game's id and code and hand the token and player id to the
 * lobby. Post is the shared coroutine: it posts a form to serverUrl plus a path, parses the JSON
 * reply on success and only logs on failure.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

namespace FenriNix
{
	public class GameController : MonoBehaviour
	{
		public string serverUrl = "http://127.0.0.1:8080/";
		public LoginManager loginManager;
		public LobbyManager lobbyManager;
		JSONNode player;

		public void OnRequestLogin(string user, string pass)
		{
			WWWForm form = new WWWForm();
			form.AddField("user", user);
			form.AddField("pass", pass);
			// The reply reaches OnLogin only on success; Post just logs a failure.
			StartCoroutine(Post("login", form, OnLogin));
		}

		void OnLogin(JSONNode data)
		{
			// The reply must be kept, because later requests read the session, player id and
			// versions from it, so they only work after a login.
			player = data;
			loginManager.OnSuccessLogin();
			lobbyManager.OnSuccessReceiveLobbyInfo(data["name"], data["credit"].AsDouble);
			// The games array is passed on as raw JSON text.
			lobbyManager.UpdateAllGameThumnail(data["games"].ToString());
			RequestSession(lobbyManager.OnSuccessReceiveSessionInfo);
		}

		void RequestSession(Action<string> received)
		{
			WWWForm form = new WWWForm();
			form.AddField("session", player["session"]);
			StartCoroutine(Post("session", form, data => received(data["token"])));
		}

		public void OnRequestSelectGameToken(int gameId, string gameCode)
		{
			WWWForm form = new WWWForm();
			form.AddField("session", player["session"]);
			form.AddField("gameId", gameId.ToString());
			form.AddField("gameCode", gameCode);
			StartCoroutine(Post("token", form, data =>
			{
				lobbyManager.OnReceiveGameToken(data["token"], player["playerId"]);
				// Game 118 also gets a fresh session token, delivered to
				// OnSuccessReceiveSessionInfo2.
				if (gameId == 118)
				{
					RequestSession(lobbyManager.OnSuccessReceiveSessionInfo2);
				}
			}));
		}

		public void OnRequestGameToken(int id, string code)
		{
			OnRequestSelectGameToken(id, code);
		}

		public int GetVersion(string name)
		{
			return player["versions"][name].AsInt;
		}

		IEnumerator Post(string path, WWWForm form, Action<JSONNode> received)
		{
			WWW www = new WWW(serverUrl + path, form);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				received(JSON.Parse(www.text));
			}
			else
			{
				// An empty body logs the transport error; otherwise the body's "error" field is
				// logged.
				Debug.Log(www.text == "" ? www.error : JSON.Parse(www.text)["error"]);
			}
		}
	}
}
