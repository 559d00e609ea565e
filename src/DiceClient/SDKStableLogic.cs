/*
 * Singleton whose Init keeps its GameObject alive across scene loads and makes sure the QuickSDK
 * event, account-logic and YouMeng components exist on it, returning the YouMeng one on request.
 */
using UnityEngine;

namespace DiceClient
{
    public class SDKStableLogic : MonoSingleton<SDKStableLogic>
    {
        QuickEventHandle quickEnventHandler;
        QuickStableLogic quickStable;
        YouMeng youmentHandler;
        public void Init()
        {
            DontDestroyOnLoad();

            // AddMissingComponent reuses a component already present, so calling Init again does
            // not add duplicates.
            quickEnventHandler = NGUITools.AddMissingComponent<QuickEventHandle>(gameObject);
            quickStable = NGUITools.AddMissingComponent<QuickStableLogic>(gameObject);
            youmentHandler = NGUITools.AddMissingComponent<YouMeng>(gameObject);
        }

        public YouMeng GetYouMengSDK()
        {
            return youmentHandler;
        }
    }
}
