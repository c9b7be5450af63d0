using System.Linq;
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Building
{
    /// <summary>
    /// The upgrade mode's panel: the next level's icon, name and cost; empty when nothing is
    /// selected or the unit is at its top level.
    /// </summary>
    public class UpgradeUnitUI : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _title;
        [SerializeField] private Text _cost;

        public void Init(BuildItem nextLevel)
        {
            _icon.sprite = nextLevel != null ? nextLevel.LoadIcon() : null;
            _title.text = nextLevel != null ? GameLocalization.Localize(nextLevel.GetNameKey()) : string.Empty;
            _cost.text = nextLevel != null
                ? string.Join(", ", nextLevel.Resources.Select(r => GameLocalization.Localize(Definitions.Get<GameItem>(r.Key).GetNameKey()) + " x" + r.Value))
                : string.Empty;
        }
    }
}
