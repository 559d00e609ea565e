/*
 * Shows an id and a status text with a looping progress indicator that lights one object of
 * progress at a time. It advances every 0.5 s and wraps to the first. Show resets every indicator
 * and restarts the single coroutine held in cr, so repeated calls never leave two loops running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace DiceClient
{
	public class UIPlayerStatus : MonoBehaviour {
		public UILabel labelId;
		public UILabel labelStatus;

		public GameObject[] progress;
		private int currentProgressIndex = 0;

		private Coroutine cr = null;

		public void Show(bool show, string id, string status)
		{
			labelId.text = id;
			labelStatus.text = status;
			
			for(int i = 0; i < progress.Length; i++)
			{
				progress[i].SetActive(false);
			}

			currentProgressIndex = 0;

			// The object is activated before StartCoroutine because a coroutine cannot start on an
			// inactive object.
			gameObject.SetActive(show);

			if(cr != null)
			{
				StopCoroutine(cr);
				cr = null;
			}

			if(show)
			{
				cr = StartCoroutine(UpdateProgress());
			}
		}

		IEnumerator UpdateProgress()
		{
			progress[currentProgressIndex].SetActive(true);

			while(gameObject.activeSelf)
			{
				yield return new WaitForSeconds(0.5f);

				// With three objects the lit index runs 0, 1, 2, 0. progress needs at least one
				// element.
				progress[currentProgressIndex++].SetActive(false);

				if(currentProgressIndex >= progress.Length)
				{
					currentProgressIndex = 0;
				}

				progress[currentProgressIndex].SetActive(true);
			}
		}
	}
}
