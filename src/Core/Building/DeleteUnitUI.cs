using UnityEngine;
using UnityEngine.UI;

namespace Core.Building
{
    /// <summary>
    /// The delete mode's panel: the icon and name of what Delete would take down.
    /// </summary>
    public class DeleteUnitUI : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _title;

        public void Init(Sprite icon, string title)
        {
            _icon.sprite = icon;
            _title.text = title;
        }
    }
}
