/*
 * Writes a player's name and credit into its two text labels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenriNix
{
	public class Information : MonoBehaviour
	{
		public Text nameTxt;
		public Text creditTxt;

		public void SetInformation(string name, string credit)
		{
			nameTxt.text = name;
			creditTxt.text = credit;
		}
	}
}
