/*
 * Moves a quick-start button through three views: the title alone, the team option, and the
 * personal player-count options. The chosen match request goes to the UISelectPlayType found above
 * it in the hierarchy. Each personal choice returns the button to its title view before the match
 * starts.
 */
using System;
using UnityEngine;

namespace DiceClient
{
    public class UIQuickStartButton : MonoBehaviour
    {
        private UISelectPlayType createRoom;

        public UICreateRoomButton btnCreateRoom;
        public UILabel lbQuickTitle;
        public GameObject selectPerson;
        public GameObject selectTeamPerson;

        enum Type
        {
            Init,
            First,
            SelectPerson,
        }


        // Use this for initialization
        void Start()
        {
            // Looked up once at Start, so the button must already sit under a UISelectPlayType
            // when it starts.
            createRoom = NGUITools.FindInParents<UISelectPlayType>(this.gameObject);
        }

        /// <summary>
        /// Init shows only the title, First hides the title and shows the team option, and
        /// SelectPerson adds the personal options next to it.
        /// </summary>
        private void SetUI(Type type)
        {
            switch (type)
            {
                case Type.Init:
                    {
                        NGUITools.SetActive(lbQuickTitle.gameObject, true);
                        NGUITools.SetActive(selectPerson, false);
                        NGUITools.SetActive(selectTeamPerson, false);
                    }
                    break;
                case Type.First:
                    {
                        btnCreateRoom.Init();
                        NGUITools.SetActive(lbQuickTitle.gameObject, false);
                        NGUITools.SetActive(selectPerson, false);
                        NGUITools.SetActive(selectTeamPerson, true);
                    }
                    break;
                case Type.SelectPerson:
                    {
                        NGUITools.SetActive(lbQuickTitle.gameObject, false);
                        NGUITools.SetActive(selectPerson, true);
                        NGUITools.SetActive(selectTeamPerson, true);
                    }
                    break;
            }
        }

        public void Init()
        {
            SetUI(Type.Init);
        }

        public void OnClickQuickStart()
        {
            SetUI(Type.First);
        }

        public void OnTeam()
        {
            // A team match is always requested for 4 players.
            createRoom.MatchGame(4, true);
        }

        public void OnPersonal()
        {
            SetUI(Type.SelectPerson);
        }
        public void OnPersonalRandom()
        {
            SetUI(Type.Init);
            // Random.Range with integers excludes the upper bound, so this asks for 2, 3 or 4
            // players.
            createRoom.MatchGame(UnityEngine.Random.Range(2, 5), false);
        }

        public void OnPersonal2()
        {
            SetUI(Type.Init);
            createRoom.MatchGame(2, false);
        }

        public void OnPersonal3()
        {
            SetUI(Type.Init);
            createRoom.MatchGame(3, false);
        }

        public void OnPersonal4()
        {
            SetUI(Type.Init);
            createRoom.MatchGame(4, false);
        }       
    }
}
