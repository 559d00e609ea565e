/*
 * Fills a stat row: a name label, a slider set to value over maximum (40 of 80 gives 0.5) and a
 * value label, with the dice variant also marking the change.
 */
using UnityEngine;


namespace DiceClient
{
	public class UIStatusItem : MonoBehaviour
	{	
		public UILabel		lbName;			
		public UISlider		sliderValue;		
		public UILabel 		lbValue;			
		public UILabel		lbVariation;

		public void SetStaturs( string _name, float destValus, int _maxValue )
		{
			lbName.text = _name;
			sliderValue.value = destValus / _maxValue;
			lbValue.text = destValus.ToString("n0");
		}

		public void SetDiceStaturs( string _name, float destValus, int _maxValue, float _nVariation )
		{
			float nVariation = _nVariation;
			lbName.text = _name;
			sliderValue.value = destValus / _maxValue;

			// The sign of the change picks an up or down arrow and its colour tag; zero gets no
			// arrow, and only a positive change gets a leading plus.
			int result = nVariation.CompareTo(0);

			if (result > 0)
				lbValue.text = "[00FF00]▲" + destValus;
			else if (result < 0)
				lbValue.text = "[FF0000]▼" + destValus;
			else
				lbValue.text = "[000000]" + destValus;
				
		
			string str = string.Empty;
			if (nVariation > 0)
				str = "+";
			lbVariation.text = str + nVariation;
		}

	}
}
