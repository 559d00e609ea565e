/*
 * Presents a language picker: OnInit fills a reusable grid with one item per entry of the
 * localization "Language" list. Clicking an entry other than the current language switches the
 * language, saves it, resets fonts and swaps the Return button for Ok.
 */
using UnityEngine;

namespace DiceClient
{
	public class UILanguage : UIDialog 
	{
		public UIReuseGrid grid;

	    public UIButton btnReturn;
	    public UIButton btnOk;

	    /// <summary>
	    /// OnInit must run before OnShow so the grid is filled before the dialog appears.
	    /// </summary>
	    public void SetShow( )
		{
			OnInit( );
			OnShow( );
		}

		public override void OnInit( )
		{
			base.OnInit();

			GameObject prefab = MonoSingleton<ResourceMgr>.Instance.Instantiate( 
				"Prefab/UI/Scene/Lobby/UIItems/UILanguageItem.prefab", true );

			// 생성한 오브젝트
			grid.m_ScrollViewPrefab = prefab;
			// Resetting and clearing the grid first keeps repeated OnInit calls from stacking
			// duplicate items.
			grid.InitData( null );
			grid.ClearItem( false );

			for( int i = 0, end = NJGLocalization.dictionary["Language"].Length; i < end; i++ )
			{
				UILanguageItemData itemData = new UILanguageItemData( NJGLocalization.dictionary["Language"][i], OnClickLanguage );

				grid.AddItem( itemData, false );
			}

			grid.UpdateAllCellData( );

			NGUITools.SetActive( btnReturn.gameObject, true );
			NGUITools.SetActive( btnOk.gameObject, false );
		}

		public void OnClickLanguage( UILanguageItemData data )
		{	
			// The clicked name's position in "Language" indexes the parallel "Flag" array, so both
			// lists must stay aligned by position.
			int index = System.Array.FindIndex<string>(NJGLocalization.dictionary["Language"], (x) => x == data.language);
			
			// 현재 언어와 같으므로, 언어를 변경하시겠냐는 팝업을 띄우지 않고 리턴한다.
			if (NJGLocalization.language == NJGLocalization.dictionary["Flag"][index])
				return;

			// 언어가 설정이 안된 상태에서 변경한다.
			SetChangedLanguage ();
			// 언어를 설정한다.
			NJGLocalization.language = NJGLocalization.dictionary["Flag"][index];
			// Enum.Parse throws unless the flag string names a SystemLanguage member.
			MonoSingleton<AppMgr>.Instance.language = (SystemLanguage) System.Enum.Parse( typeof (SystemLanguage), NJGLocalization.language );
			PlayerPrefs.SetString("Language", MonoSingleton<AppMgr>.Instance.language.ToString());
			// 현재 언어의 언어별 폰트를 리셋한다.
			MonoSingleton<UIMgr>.Instance.SetCurrentLanguageFont();

			// Only the clicked item ends up selected; all others are released before a single
			// redraw.
			for( int i = 0; i < grid.DataList.Count; i++ )
			{
				UILanguageItemData item = grid.DataList[i] as UILanguageItemData;
				if( data == item )
				{
					item.Select();
				}
				else 
				{
					item.ReleaseSelect();
				}
			}
			grid.UpdateAllCellData( );
		}

		// 언어 변경했으니 돌아가지 말고 본 기능 종료하고 메인 띄우라는 뜻.
		private void SetChangedLanguage()
		{
			NGUITools.SetActive( btnReturn.gameObject, false );
			NGUITools.SetActive( btnOk.gameObject , true );
		}

		public override void OnFinishedPopupHide( )
		{
			base.OnFinishedPopupHide( );

			MonoSingleton<UIMgr>.Instance.PopUI( );
		}
	}
}
