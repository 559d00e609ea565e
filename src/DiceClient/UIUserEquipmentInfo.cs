/*
 * Fills the equipment panel from the player's current state. Init reads the dice and foothold in
 * use from MyInfo, looks up each one's sprite name by ID in the game tables, then sets the two
 * icons and the dice level label.
 */
using UnityEngine;
using static GameTable;

namespace DiceClient
{
    public class UIUserEquipmentInfo : MonoBehaviour
    {
        public UISprite spDIceIcon;
        public UILabel lbDiceLevel;
        public UISprite spFootholdIcon;
        public UIButton btnChangeDice;
        public UIButton btnChangeFoothold;

        /// <summary>
        /// Values are copied once, so the panel shows later equipment changes only when Init is
        /// called again.
        /// </summary>
        public void Init()
        {
            UserInfo.sDiceInfo useDiceInfo = MonoSingleton<GameMgr>.Instance.MyInfo.UseDiceInfo;
            UserInfo.sStandInfo useStanInfo = MonoSingleton<GameMgr>.Instance.MyInfo.UseFootholdInfo;

            string diceSpriteName = string.Empty;            
            MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceSpriteName(useDiceInfo.ID, out diceSpriteName);

            string footholdSpriteName = string.Empty;
            MonoSingleton<GameMgr>.Instance.GameTableData.GetFootholdSpriteName(useStanInfo.ID, out footholdSpriteName);

            spDIceIcon.spriteName = diceSpriteName;
            lbDiceLevel.text = useDiceInfo.level.ToString();

            spFootholdIcon.spriteName = footholdSpriteName;
        }
    }
}
