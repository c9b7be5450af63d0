using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// The tutorial's text banner on the HUD.
    /// </summary>
    public class TutMessageManager : MonoBehaviour
    {
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
