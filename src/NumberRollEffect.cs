/*
 * Rolls a UILabel's number from its shown value to a new one over m_During seconds, with optional
 * text before and after it. An optional "Addition" label flashes the signed change and fades out.
 * MoveToTime starts the UpdateMoveToTime coroutine, which steps the value each frame through
 * GetMovedValue; InitValue sets the value at once. Both treat mStringValue, the last shown number,
 * as the starting point, and they use isPlay to stop a running roll before acting. The Animation
 * on the same object plays while the number changes.
 */
using UnityEngine;
using System.Collections;
using DiceClient;

public class NumberRollEffect : MonoBehaviour
{
    /// <summary>
    /// 수치가 변경되는데 소요되는 기본 시간
    /// </summary>
    public float m_During = 1f;
    /// <summary>
    /// 폰트 스타일
    /// </summary>
    public FontStyle fontStyle = FontStyle.Bold;
    /// <summary>
    /// 숫자가 변경되는 문자열 포멧
    /// </summary>
    public string format = "n0";
	
	private UILabel mLabel;
    private UILabel mLabelAddition;
    private Animation mAnim;
	
    /// <summary>
    /// mValue is the target value. mStringValue is the last formatted number, which is parsed back
    /// to find where the next roll starts.
    /// </summary>
    private double mValue = 0;
    private string mStringValue = string.Empty;
	
    private float mAdditionDuring = 2f;
	private string mFowardAddString = string.Empty;
	private string mAddString = string.Empty;

	public string FowardAddString
	{
		get { return mFowardAddString; }
		set { mFowardAddString = value; }
	}
	public string AddString
	{
		get { return mAddString; }
		set { mAddString = value; }
	}

	private bool isPlay = false;

    void Awake()
    {
        mLabel = GetComponent<UILabel>();
        mAnim = GetComponent<Animation>();

        // The Addition label is moved up to this object's parent, so a later FindChild no longer
        // finds it. The cached reference is what keeps it reachable.
        if (transform.FindChild("Addition") != null)
        {
            mLabelAddition = transform.FindChild("Addition").GetComponent<UILabel>();
            mLabelAddition.transform.parent = transform.parent;
        }

        isPlay = false;
    }

    void OnEnable()
    {
        if (mLabel == null)
        {
            mLabel = GetComponent<UILabel>();
        }

        if (mAnim == null)
        {
            mAnim = GetComponent<Animation>();
        }

        if (mLabelAddition == null && transform.FindChild("Addition") != null)
        {
            mLabelAddition = transform.FindChild("Addition").GetComponent<UILabel>();
            mLabelAddition.transform.parent = transform.parent;
        }
    }

    /// <summary>
    /// 지정된 수치로 바로 변경시킨다.
    /// </summary>
    public void InitValue(double _value)
    {
        if (mAnim != null)
            Helper.StopInit(mAnim);

        if (isPlay)
        {
            StopCoroutine("UpdateMoveToTime");
            isPlay = false;
        }

        // mStringValue is updated as well, so a following MoveToTime rolls from this value.
        mValue = _value;

        mStringValue = mValue.ToString(format);
        mLabel.text = Helper.SetFontStyle(fontStyle, FowardAddString + mValue.ToString(format) + AddString);
    }

    /// <summary>
    /// 지정된 수치까지 증가시켜준다.
    /// </summary>
    public void MoveToTime(double _value)
    {
        if (mAnim != null)
            Helper.StopInit(mAnim);

        // A roll in progress is snapped to the target it was heading for, so the new roll starts
        // from that value instead of a half-way number.
        if (isPlay)
        {
            StopCoroutine("UpdateMoveToTime");
            InitValue(mValue);
            isPlay = false;
        }

        mValue = _value;
        StartCoroutine("UpdateMoveToTime");
		
        if (mLabelAddition != null)
        {
            double prevValue = 0;

            // The coroutine has already parsed the same mStringValue up to its first yield, so
            // both use one start. Example: shown "1,200", new value 1500 gives variation 300 and a
            // green "+300". A failed parse counts the start as 0.
            if (!double.TryParse(mStringValue, out prevValue))
            {
                prevValue = 0;
            }

            double variation = mValue - prevValue;
			
            if (variation == 0)
            {
                return;
            }
			
            NGUITools.SetActive(mLabelAddition.gameObject, true);

            Color color = Color.white;

            if (variation > 0)
            {
                mLabelAddition.text = Helper.SetFontStyle(fontStyle, "+" + variation.ToString(format));
				
                color = Helper.GetColor(166 , 234, 48, 255);
				
                mLabelAddition.effectStyle = UILabel.Effect.Outline8;
                mLabelAddition.effectDistance = Vector2.one;
                mLabelAddition.effectColor = Helper.GetColor(40, 40, 40, 255);
            }
            else
            {
                mLabelAddition.text = Helper.SetFontStyle(fontStyle, variation.ToString(format));
				
                color = Helper.GetColor(255 , 88, 88, 255);
				
                mLabelAddition.effectStyle = UILabel.Effect.Outline8;
                mLabelAddition.effectDistance = Vector2.one;
                mLabelAddition.effectColor = Helper.GetColor(40, 40, 40, 255);
            }
			
            mLabelAddition.color = color;
            // The label starts fully opaque, and TweenColor fades it to the same color at zero
            // alpha over mAdditionDuring (2 s).
            color.a = 0;
			TweenColor.Begin(mLabelAddition.gameObject, mAdditionDuring, color);
        }
    }
	
	IEnumerator UpdateMoveToTime()
	{
		isPlay = true;
		double value = mValue;

		double prevValue = 0;
		
		if (!double.TryParse(mStringValue , out prevValue))
		{
			prevValue = 0;
		}
        
		// Each frame moves by the total distance times that frame's share of m_During. Example:
		// rolling 1000 → 1600 with m_During 1 and a 0.02 s frame moves 600 × 0.02 = 12.
		double distance = System.Math.Abs(prevValue - value);
		float limitTime = m_During;
		double variation = mValue - prevValue;
		
		if (variation != 0 && mAnim != null)
		{
			mAnim.Play();
		}
		
		while(true)
		{
			yield return null;

			double dis = distance * (Time.deltaTime / m_During);
			
			prevValue = GetMovedValue(prevValue, value, dis);
			
			// In-between values are truncated to int before formatting, so every frame shows a
			// whole number.
			mStringValue = ((int)prevValue).ToString(format);
			mLabel.text = Helper.SetFontStyle(fontStyle, FowardAddString + ((int)prevValue).ToString(format) + AddString);
			
			// The loop ends the first frame after limitTime falls below zero. The exact target is
			// then written after the loop.
			if (limitTime < 0f)
			{
				break;
			}
			
			limitTime -= Time.deltaTime;
			
			// The Animation is restarted each time it finishes, so it keeps playing for the whole
			// roll.
			if (variation != 0 && mAnim != null && !mAnim.isPlaying)
			{
				mAnim.Play();
			}
		}
		
		if (mAnim != null)
		{
			Helper.StopInit(mAnim);
		}
		
		//**** 가끔 소수점 단위로 남는경우가 있어 이 프로세스 추가
		mStringValue = value.ToString(format);
		mLabel.text = Helper.SetFontStyle(fontStyle, FowardAddString + value.ToString(format) + AddString);
		
		isPlay = false;
	}
	
	/// <summary>
	/// Moves _start toward _end by _distance without overshooting. Example: start 990, end 1000,
	/// distance 12 gives 1000, since 10 &lt; 12.
	/// </summary>
	private double GetMovedValue(double _start, double _end, double _distance)
	{
		if(_start == _end)
			return _end;
		
		double dis = System.Math.Abs(_start - _end);
		
		if(dis < _distance)
			return _end;
		
		if(_start < _end)
			return _start + _distance;
		return _start - _distance;
	}
	
	void OnDisable()
	{
		// Disabling stops the fade and clears the Addition label's alpha, so it stays hidden until
		// the next change shows it.
		if(mLabelAddition != null)
		{
			TweenColor tw = mLabelAddition.GetComponent<TweenColor>();
			
			if(tw != null)
			{
				tw.enabled = false;
			}
			
			Color color = mLabelAddition.color;
			color.a = 0;
			mLabelAddition.color = color;
		}
	}
}
