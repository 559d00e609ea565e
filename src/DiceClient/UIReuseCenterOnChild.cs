// The game's own centring helper for recycled lists (UIReuseGrid). The arena info screen keeps a
// reference to one, but no code calls it: the screen pages with its own buttons.
using UnityEngine;

namespace DiceClient
{
    /// <summary>
    /// Placed next to a UIReuseGrid in the arena info prefab. Nothing in the game reads or calls
    /// it, so it carries no behaviour.
    /// </summary>
    public class UIReuseCenterOnChild : MonoBehaviour
    {
    }
}
