/*
 * Plays the login or lobby clip as a loop on the AudioSource of the same object, at the volume
 * stored under MusicV.
 */
using UnityEngine;

namespace FenriNix
{
	public class LobbyAudioManager : MonoBehaviour
	{
		public AudioClip loginBGM;
		public AudioClip lobbyBGM;

		public void PlayLoginBGM()
		{
			Play(loginBGM);
		}

		public void PlayLobbyBGM()
		{
			Play(lobbyBGM);
		}

		void Play(AudioClip clip)
		{
			AudioSource source = GetComponent<AudioSource>();
			source.clip = clip;
			source.loop = true;
			// The pref is read as an int, so the volume is a whole number: 0 mutes, 1 is full, and
			// a missing pref reads as 0.
			source.volume = PlayerPrefs.GetInt("MusicV");
			source.Play();
		}
	}
}
