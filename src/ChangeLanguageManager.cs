/*
 * Activates only languages[i] and hides the others; an i out of range hides them all.
 */
using UnityEngine;

namespace FenriNix
{
	public class ChangeLanguageManager : MonoBehaviour
	{
		public GameObject[] languages;

		public void SetLanguage(int i)
		{
			for (int j = 0; j < languages.Length; j++)
			{
				languages[j].SetActive(j == i);
			}
		}
	}
}
