/*
 * Shows only as many page toggles as the active children of content need, at gamesPerPage per
 * page.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FenriNix
{
	public class ScrollRectPage : MonoBehaviour
	{
		public Transform content;
		public Toggle[] toggles;
		public int gamesPerPage = 3;

		public IEnumerator RefreshToggleCount()
		{
			// The count happens one frame after the routine starts, so activations made in the
			// same frame are included.
			yield return null;
			int count = 0;
			for (int i = 0; i < content.childCount; i++)
			{
				if (content.GetChild(i).gameObject.activeSelf)
				{
					count++;
				}
			}
			// Ceiling division: 7 active games at 3 per page give (7 + 2) / 3 = 3 pages, and none
			// give 0, which hides every toggle.
			int pages = (count + gamesPerPage - 1) / gamesPerPage;
			for (int i = 0; i < toggles.Length; i++)
			{
				toggles[i].gameObject.SetActive(i < pages);
			}
		}
	}
}
