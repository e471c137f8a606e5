/*
 * Puts the given name into the form's label and shows the form.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenriNix
{
	public class SuggestionManager : MonoBehaviour
	{
		public GameObject form;
		public Text nameTxt;

		public void EnableSuggestion(string name)
		{
			nameTxt.text = name;
			form.SetActive(true);
		}
	}
}
