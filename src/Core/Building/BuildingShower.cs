using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Interactions;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;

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
    /// The build menu: a list with one toggle per piece (BuildManager.GetPieces), an accept button
    /// that places the toggled piece in front of the player, a close button and the buttons into
    /// the upgrade and delete modes. Those modes show their panel and switch the player's
    /// InteractionDetector to Upgrade or Destroy; any other state puts it back to Default.
    /// </summary>
    public class BuildingShower : MonoBehaviour
    {
        public DeleteUnitUI DeleteUI;
        public UpgradeUnitUI UpgradeUI;

        /// <summary>
        /// The list's scroll view: Viewport, then Content, whose children are the entries.
        /// </summary>
        public Transform ScrollView;
        public Button AcceptButton;
        public Button CloseButton;
        [SerializeField] private GameObject _menu;
        [SerializeField] private Button _upgradeButton;
        [SerializeField] private Button _deleteButton;
        [SerializeField] private float _placeDistance = 2f;

        private List<GameItem> _pieces;
        private readonly List<Toggle> _toggles = new List<Toggle>();
        private BuildingUIState _state;

        private void Start()
        {
            AcceptButton.onClick.AddListener(Place);
            CloseButton.onClick.AddListener(() => SetBuildingUIState(BuildingUIState.Hide));
            _upgradeButton.onClick.AddListener(() => SetBuildingUIState(BuildingUIState.Upgrade));
            _deleteButton.onClick.AddListener(() => SetBuildingUIState(BuildingUIState.Delete));
            _pieces = BuildManager.GetPieces();
            foreach (GameItem piece in _pieces)
            {
                Toggle toggle = new GameObject(piece.Id, typeof(RectTransform)).AddComponent<Toggle>();
                toggle.transform.SetParent(ScrollView.GetChild(0).GetChild(0), false);
                // One piece is toggled at a time.
                toggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn) _toggles.ForEach(other => other.isOn = other == toggle);
                });
                _toggles.Add(toggle);
            }

            BuildManager.LoadBuilds();
            SetBuildingUIState(_state);
        }

        public BuildingUIState GetBuildingUIState()
        {
            return _state;
        }

        public void SetBuildingUIState(BuildingUIState state)
        {
            _state = state;
            if (_menu != null) _menu.SetActive(state != BuildingUIState.Hide);
            if (DeleteUI != null) DeleteUI.gameObject.SetActive(state == BuildingUIState.Delete);
            if (UpgradeUI != null) UpgradeUI.gameObject.SetActive(state == BuildingUIState.Upgrade);
            InteractionType type = state == BuildingUIState.Upgrade ? InteractionType.Upgrade
                : state == BuildingUIState.Delete ? InteractionType.Destroy : InteractionType.Default;
            FindObjectOfType<InteractionDetector>().SetInteractionType(type);
        }

        /// <summary>
        /// Charges the toggled piece (a build's first-level resources, or the furniture item
        /// itself), places it in front of the player, furniture on the build under that spot, and
        /// saves the builds.
        /// </summary>
        private void Place()
        {
            int index = _toggles.FindIndex(toggle => toggle.isOn);
            if (index < 0) return;
            GameItem piece = _pieces[index];
            Transform player = GameObject.FindGameObjectWithTag("Player").transform;
            Vector3 position = player.position + player.forward * _placeDistance;
            PlayerInventoryModule inventory = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
            BuildItem build = piece as BuildItem;
            Dictionary<string, int> cost = build != null ? build.Resources : new Dictionary<string, int> { { piece.Id, 1 } };
            RaycastHit hit;
            BuildUnit under = build == null && Physics.Raycast(position + Vector3.up * 2f, -Vector3.up, out hit, 4f)
                ? hit.transform.GetComponentInParent<BuildUnit>() : null;
            if (build == null && under == null)
            {
                HUDView.Notify(GameLocalization.Localize("buildingUI_NeedBuild"));
                return;
            }

            foreach (KeyValuePair<string, int> resource in cost)
            {
                if (inventory.Count(resource.Key) < resource.Value)
                {
                    HUDView.Notify(GameLocalization.Localize("buildingUI_NotEnought"));
                    return;
                }
            }

            foreach (KeyValuePair<string, int> resource in cost)
            {
                inventory.Remove(resource.Key, resource.Value);
            }

            GameObject unit = BuildManager.Place(piece, (byte)index, BuildManager.NextBuildID(), 1, null, position, player.eulerAngles);
            if (under != null) unit.transform.SetParent(under.transform, true);
            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Build, piece.Id, 1);
            if (build != null) BuildUnit.OnTutorBuild();
            BuildManager.SaveBuilds();
        }
    }
}
