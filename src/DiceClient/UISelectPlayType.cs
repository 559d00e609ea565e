/*
 * Map and play-type selection dialog. OnInit labels each map item from parallel name and sprite
 * arrays, shows the player's currencies, and sets up the quick-start and create-room buttons.
 * Centering a map in the scroll view writes its name and sprite into the shared wait-room game
 * info for later screens. Closing the dialog pops it off the UI stack.
 */
using UnityEngine;

namespace DiceClient
{
    /*=============================*/
    /*       UISelectPlayType      */
    /*=============================*/
    public class UISelectPlayType : UIDialog
    {
        public UIMapItem[] lUIMap;
        public UILabel lbGold;
        public UILabel lbDia;
        public UILabel lbStamina;
        public UICenterOnChild uiCenterOnChild;
        public UIQuickStartButton btnQuick;
        public UICreateRoomButton btnCreateRoom;

        void Start()
        {
            // Subscribed once in Start, so every change of the centered child records the selected
            // map.
            uiCenterOnChild.onCenter += SelectMap;
        }

        public void SetShow()
        {
            OnInit();

            OnShow();
        }

        public override void OnInit()
        {
            base.OnInit();

            string[] lMapName = { "마법의 정원", "월드맵", "중국맵", "한국맵", "테마파크맵", "어드밴처맵" };
            string[] lMapSpriteName = { "MapIcon01", "MapIcon02", "MapIcon03", "MapIcon04", "MapIcon05", "MapIcon02" };
            // Both arrays hold six entries, so if lUIMap has more than six items this throws
            // IndexOutOfRangeException.
            for (int i = 0; i < lUIMap.Length; i++)
            {
                lUIMap[i].Set(lMapName[i], lMapSpriteName[i]);
            }

            UpdateUserInfo();
            btnQuick.Init();
            btnCreateRoom.Init();
        }

        private void UpdateUserInfo()
        {
            UserInfo userInfo = MonoSingleton<GameMgr>.Instance.MyInfo;

            lbGold.text = userInfo.Gold.ToString("n0");
            lbDia.text = userInfo.Dia.ToString("n0");
            lbStamina.text = userInfo.Stamina.ToString("n0");
        }

        private void SelectMap(GameObject obj)
        {
            // The centered object must carry a UIMapItem component, otherwise GetComponent returns
            // null and this line throws.
            MonoSingleton<WaitRoomScene>.Instance.gameInfo.mapName = obj.GetComponent<UIMapItem>().GetMapName();
            MonoSingleton<WaitRoomScene>.Instance.gameInfo.mapSpirteName = obj.GetComponent<UIMapItem>().mapSpriteName;
        }

        public void MatchGame(int player, bool bTeam)
        {
            CreateRoom(player, bTeam);
        }

        public void CreateRoom(int playerCount, bool bTeam)
        {
        }

        private void ToWaitRoom(object obj)
        {
            // The player list is cleared before the wait room is pushed, so the room starts
            // without players from an earlier game.
            MonoSingleton<GameMgr>.Instance.ClearPlayerList();
            UIWaitRoom uiWaitRoom = MonoSingleton<UIMgr>.Instance.PushUI<UIWaitRoom>("UIWaitRoom", "Prefab/UI/Scene/WaitRoom/UIWaitRoom.prefab");
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();

            MonoSingleton<UIMgr>.Instance.PopUI();
        }
    }
}
