/*
 * Downloads bundle rooms one after another through a single queued coroutine. Each room's percent
 * is reported every frame through onProgress, and each success through onComplete; failures are
 * only logged. LoadAssetBundleFor fetches one room's bundle, from the cache when it is there, and
 * asks for the room's scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace GSLibrary.Game.Bundle
{
	public class BundleDownloadManager : MonoBehaviour
	{
		public UnityEvent<BundleRoomModel, int> onProgress = new UnityEvent<BundleRoomModel, int>();
		public UnityEvent<BundleRoomModel> onComplete = new UnityEvent<BundleRoomModel>();
		readonly Queue<BundleRoomModel> queue = new Queue<BundleRoomModel>();
		bool downloading;

		public void AddToDownload(BundleRoomModel room)
		{
			queue.Enqueue(room);
			// Only one download coroutine runs at a time; rooms queued meanwhile are picked up by
			// its loop.
			if (!downloading)
			{
				StartCoroutine(Download());
			}
		}

		IEnumerator Download()
		{
			downloading = true;
			while (queue.Count > 0)
			{
				BundleRoomModel room = queue.Dequeue();
				WWW www = WWW.LoadFromCacheOrDownload(room.url, room.version);
				while (!www.isDone)
				{
					// A progress of 0.375 reports 37, because the cast drops the fraction.
					onProgress.Invoke(room, (int)(www.progress * 100));
					yield return null;
				}
				if (string.IsNullOrEmpty(www.error))
				{
					onComplete.Invoke(room);
				}
				else
				{
					// A failed room raises no onComplete, and the loop goes on with the next room.
					Debug.Log(www.error);
				}
			}
			downloading = false;
		}

		public IEnumerator LoadAssetBundleFor(BundleRoomModel room)
		{
			WWW www = WWW.LoadFromCacheOrDownload(room.url, room.version);
			yield return www;
			if (www.assetBundle.isStreamedSceneAssetBundle)
			{
				SceneManager.LoadSceneAsync(room.scene);
			}
		}
	}
}
