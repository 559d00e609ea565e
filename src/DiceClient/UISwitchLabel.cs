using UnityEngine;
using System.Collections;

namespace DiceClient
{
public class UISwitchLabel : MonoBehaviour 
{
	public UILabel label;

	private TweenRotation tweenRot;
	private string[] mText;
	private bool mReverse = false;
	private bool mSwitchTxt = false;

	private float durationRot = 0.15f;
	private float delayTime = 2f;

	void Awake()
	{
		// 텍스트를 배열로 담아놓음
		mText = new string[2];
		mText[0] = string.Empty;
		mText[1] = string.Empty;
		
		// 회전을 시켜줄 TweenRotation 컴포넌트를 가져옴
		tweenRot = label.GetComponent<TweenRotation>();
		// tweenRot의 duration을 조정
		tweenRot.duration = durationRot;
	}

	public void Play()
	{
		// Started by name so that StopCoroutine with the name can stop it.
		StartCoroutine("IEPlay", 0);
	}
	
	public void Stop()
	{
		tweenRot.enabled = false;
		StopCoroutine("IEPlay");
		StopCoroutine("IESwitchText");
		CancelInvoke("OnFinishRotate");
	}

	public void SetText(string t1, string t2)
	{
		// 텍스트 배열에 각각 저장
		mText[0] = t1;
		mText[1] = t2;
		// 라벨의 text 속성으로 텍스트 대입
		label.text = mText[0];
		// tweenRotation 종류를 선별할 Reverse 변수의 타입을 bool로 구분
		mReverse = false;
		mSwitchTxt = false;
		// Stop이 붙어있는 이유는 외부에서 tweenRotation을 강제로 끊었을 때 코루틴도 멈추어주어야 하기 때문
		Stop();
		StartCoroutine("IEPlay", 0);
	}
	
	IEnumerator IEPlay(float t) 
	{
		yield return new WaitForSeconds(t);
		// The text changes halfway through the turn.
		StartCoroutine("IESwitchText", tweenRot.duration/2);
		if (mReverse) 
		{
			tweenRot.PlayForward();
		} 
		else 
		{
			tweenRot.PlayReverse();
		}
		
		Invoke("OnFinishRotate", tweenRot.duration);
		mReverse = !mReverse;
	}

	// Rotate가 끝나고 새로운 글씨로 변경할 때 텍스트 2개 사이를 토글함
	IEnumerator IESwitchText(float t)
	{
		yield return new WaitForSeconds(t);
		// mReverse has already flipped when this runs, so only PlayReverse passes change the text.
		if (mReverse)
		{
			if (mSwitchTxt)
			{
				label.text = mText[1];
			} 
			else 
			{
				label.text = mText[0];
			}
			mSwitchTxt = !mSwitchTxt;
		}
	}
	
	void OnFinishRotate() 
	{
		// A text-changing pass holds for delayTime; the following forward pass starts the next one
		// at once.
		if (mReverse) 
		{
			StartCoroutine("IEPlay",delayTime);
		} 
		else 
		{
			StartCoroutine("IEPlay",0);
		}
	}	
};
}
