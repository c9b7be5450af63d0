using Core.Interactions;
using UnityEngine;

namespace Core.Building
{
    public enum BuildingUIState
    {
        Hide,
        Build,
        Upgrade,
        Delete
    }

    /// <summary>
    /// The build menu. Its upgrade and delete modes show their panel and switch the player's
    /// InteractionDetector to Upgrade or Destroy; any other state puts it back to Default.
    /// </summary>
    public class BuildingShower : MonoBehaviour
    {
        public DeleteUnitUI DeleteUI;
        public UpgradeUnitUI UpgradeUI;

        private BuildingUIState _state;

        public BuildingUIState GetBuildingUIState()
        {
            return _state;
        }

        public void SetBuildingUIState(BuildingUIState state)
        {
            _state = state;
            if (DeleteUI != null) DeleteUI.gameObject.SetActive(state == BuildingUIState.Delete);
            if (UpgradeUI != null) UpgradeUI.gameObject.SetActive(state == BuildingUIState.Upgrade);
            InteractionType type = state == BuildingUIState.Upgrade ? InteractionType.Upgrade
                : state == BuildingUIState.Delete ? InteractionType.Destroy : InteractionType.Default;
            FindObjectOfType<InteractionDetector>().SetInteractionType(type);
        }
    }
}
