/*
 * Applies numbers typed into input fields to the player's data held by GameMgr. Four handlers
 * share the amount field and differ only in which currency or stat they change: a positive entry
 * adds it, and any other entry subtracts its absolute value. The material handler reads an ID and
 * a count from two other fields and checks the ID against the material table first.
 */
using System;
using UnityEngine;
using static GameTable;

namespace DiceClient
{
    public class UITestWindow : MonoBehaviour
    {
        public UIInput ipMoney;
        public UIInput ipMatID;
        public UIInput ipMatCnt;
        public UIPopupMessage hudTxtTest;
		public UISwitchLabel sLb;
        public void VariateGold()
        {
            // An empty field does nothing, and text that is not an integer makes int.Parse throw,
            // so the handler stops before any value changes.
            if (ipMoney.value == string.Empty)
                return;

            int val = int.Parse(ipMoney.value);

            // Zero takes the subtract branch, so 0 calls SubGold(0), and -50 becomes SubGold(50).
            if (val > 0)
                MonoSingleton<GameMgr>.Instance.MyInfo.AddGold(val);
            else
            {
                val = Math.Abs(val);
                MonoSingleton<GameMgr>.Instance.MyInfo.SubGold(val);
            }
        }

        public void VariateDia()
        {
            if (ipMoney.value == string.Empty)
                return;

            int val = int.Parse(ipMoney.value);

            // The value is positive here and non-negative after Math.Abs, so the cast to ulong
            // keeps its size.
            if (val > 0)
                MonoSingleton<GameMgr>.Instance.MyInfo.AddFreeDia((ulong)val);
            else
            {
                val = Math.Abs(val);
                MonoSingleton<GameMgr>.Instance.MyInfo.SubDia((ulong)val);
            }
        }

        public void VariateCoin()
        {
            if (ipMoney.value == string.Empty)
                return;

            int val = int.Parse(ipMoney.value);

            if (val > 0)
                MonoSingleton<GameMgr>.Instance.MyInfo.AddMoney(val);
            else
            {
                val = Math.Abs(val);
                MonoSingleton<GameMgr>.Instance.MyInfo.SubMoney(val);
            }
        }

        public void VariateStamina()
        {
            if (ipMoney.value == string.Empty)
                return;

            int val = int.Parse(ipMoney.value);

            if (val > 0)
                MonoSingleton<GameMgr>.Instance.MyInfo.AddStamina(val);
            else
            {
                val = Math.Abs(val);
                MonoSingleton<GameMgr>.Instance.MyInfo.SubStamina(val);
            }
        }

        public void VariateMaterial()
        {
            if (ipMatID.value == string.Empty || ipMatCnt.value == string.Empty)
                return;

            int matID = int.Parse(ipMatID.value);
            int cnt = int.Parse(ipMatCnt.value);
            // An ID with no row in the material table is ignored before any count changes.
            if (MonoSingleton<GameMgr>.Instance.GameTableData.MaterialData.FindBase(matID) == null)
                return;

            // A zero or negative count goes to SubMaterialInfo as entered, without the sign flip
            // the currency handlers apply.
            if (cnt > 0)
                MonoSingleton<GameMgr>.Instance.MyInfo.AddMaterialInfo(matID, cnt, null, null);
            else
                MonoSingleton<GameMgr>.Instance.MyInfo.SubMaterialInfo(matID, cnt);

        }



        public void OnHudLabel()
        {
        }
    }
}
