/*
 * Shows a label inside a panel and, when the text is wider than the panel's view, scrolls it left
 * in a loop with a TweenPosition. Awake fetches or adds the tween and makes it loop, so the text
 * setter only works after Awake. Each set pads the text, measures it, and then either pins it at
 * the panel's left edge or doubles it and starts the tween.
 */
using UnityEngine;
using System.Text;
// 텍스트를 롤링시킴
namespace DiceClient
{
	public class UIScrollLabel : MonoBehaviour
	{
		public UIPanel panel; // 텍스트를 출력시킬 패널
		public UILabel lbText; // 텍스트
		
		private TweenPosition twPosition;
		private string mText;
		private StringBuilder sb = new StringBuilder();
		
		void Awake()
		{
			twPosition = lbText.GetComponent<TweenPosition>();
			if (twPosition == null)
				twPosition = lbText.gameObject.AddComponent<TweenPosition>();
			
			twPosition.style = UITweener.Style.Loop;
		}

		void Start()
		{
			if (mText == null)
				text = "https://search.naver.com";
		}

		public string text
		{
			get
			{
				return mText;
			}
			set
			{
				mText = value;
				// 앞 뒤에 텍스트 사이 간격
				sb.Remove(0, sb.Length);
				// The gap is half the text length in spaces, so 10 characters give 5 spaces.
				for (int i=0; i<mText.Length/2; ++i) sb.Append(' ');
				string space = sb.ToString();
				
				// label에 text 넣어주기
				sb.Remove(0, sb.Length);
				sb.Append(mText);
				sb.Append(space);
				lbText.text = sb.ToString();
				
				// 패널의 좌표 정보 (왼쪽)
				Vector3 panelPos = -panel.GetViewSize()/2;
				
				// 패널의 크기
				Bounds panelBounds = NGUIMath.CalculateRelativeWidgetBounds(panel.transform, true);
				// 텍스트의 크기
				Bounds labelBounds = NGUIMath.CalculateRelativeWidgetBounds(lbText.transform, true);

				twPosition.ResetToBeginning ();
				
				// The label was measured as one copy plus the gap, so only text wider than the
				// view scrolls.
				if (Mathf.Abs(panel.GetViewSize().x) > labelBounds.size.x)
				{
					twPosition.enabled = false;
					Vector3 pos = new Vector3(panelPos.x, 0, 0);
					lbText.transform.localPosition = pos;
				}
				else
				{

					twPosition.enabled = true;
					
					// 텍스트 이어붙이기 
					sb.Remove(0, sb.Length);
					sb.Append(mText);
					sb.Append(space);
					sb.Append(mText);
					lbText.text = sb.ToString();
					
					// 시작 위치
					twPosition.from = new Vector3(panelPos.x, 0, 0);
					// 목적 위치
					twPosition.to = new Vector3(panelPos.x-labelBounds.max.x, twPosition.from.y, labelBounds.min.z);
					
					twPosition.PlayForward();
				}
			}
		}
	}
}
