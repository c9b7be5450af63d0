using UnityEngine;

namespace Core.Character.AI
{
    /// <summary>
    /// The input of the tutorial's training pirate. While inactive the pirate gives no input and
    /// stands still; the fight step turns it on once the player has read the fighting hint.
    /// </summary>
    public class HumanoidTutorInput : MonoBehaviour
    {
        public bool IsActive { get; set; }
    }
}
