using UnityEngine;

namespace Core.Weapons
{
    /// <summary>
    /// Base of the tools the player holds in hand.
    /// </summary>
    public abstract class AbstractTool : MonoBehaviour
    {
    }
}
