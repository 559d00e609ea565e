/*
 * While the object is enabled, it turns by -22.5 degrees around Z about fifteen times a second,
 * and OnDisable stops the loop.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class UIRotateSegment : MonoBehaviour
{
	Vector3 seg = new Vector3(0, 0, -180f/8);

	WaitForSeconds wfs = new WaitForSeconds(0.06666f);
	
	IEnumerator IERotateSegment()
	{
		while(true)
		{
			yield return wfs;
			Vector3 rot = this.transform.rotation.eulerAngles;
			this.transform.rotation = Quaternion.Euler(rot+seg);
		}
	}
	void OnEnable()
	{
		StartCoroutine("IERotateSegment");
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}
}
