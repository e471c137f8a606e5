/*
 * Shows the jackpot by polling the server. Every interval seconds, a request carrying the game
 * token fetches the amount and writes it, with group separators, to jackpotTxt.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace FenriNix
{
	public class JackpotDataManager : MonoBehaviour
	{
		public string url = "http://127.0.0.1:8080/";
		public Text jackpotTxt;
		public float interval = 3f;

		public void InitGame(string token)
		{
			// Stopping first keeps a single poll running when InitGame is called again.
			CleanUp();
			StartCoroutine(Poll(token));
		}

		public void CleanUp()
		{
			StopAllCoroutines();
		}

		IEnumerator Poll(string token)
		{
			while (true)
			{
				WWW www = new WWW(url + "jackpot?token=" + token);
				yield return www;
				if (string.IsNullOrEmpty(www.error))
				{
					// For example, 1234567.8 becomes "1,234,568" in a culture that uses commas; a
					// failed request leaves the text as it was.
					jackpotTxt.text = JSON.Parse(www.text)["amount"].AsDouble.ToString("###,###,###,##0");
				}
				yield return new WaitForSeconds(interval);
			}
		}
	}
}
