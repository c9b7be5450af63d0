/*
 * Runs a chop on a harvestable object. CanChop requires a tool that the player has in the
 * inventory, equipped or in the fast slot: either exactly RequiredTool, or any ToolsGameItem of
 * ToolType with Tier at least MinToolTier. Run starts the Choping coroutine and listens for the
 * detector losing its target, which sets _stopping. Choping equips the tool, looks at and moves
 * toward LookAtTarget, and keeps the use input on while Interact is held. Stop reverses the
 * equipment change and the view changes and unsubscribes. Enabled instances are listed in
 * AutoHarvestObject.Interactions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src.Items;
using Core.Character.FirstPersonHands;
using Core.Character.InputSpace;
using Core.Environments;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using CustomInput;
using UI.PlayerControls;

namespace Core.Interactions.Concrete {
	public class ChopInteraction : AbstractInteraction {

		public UnityEngine.Transform LookAtTarget;
		public float ChopDistance = 1.5f;
		private FPTargetFinder PlayerTargetFinder;
		public static Action OnTutorChop = delegate { };
		
		/// <summary>
		/// Static and shared by every instance; filled once by the first Awake.
		/// </summary>
		private static List<ToolsGameItem> _toolsList;

		public string RequiredTool;
		public ToolTypes ToolType;
		public int MinToolTier;

		/// <summary>
		/// Holds the running coroutine; non-null means a chop is in progress and further Run calls
		/// are ignored.
		/// </summary>
		private IEnumerator _choping;
		private bool _stopping;
		private FPCharacterAttacker _attacker;
		private FirstPersonControl _firstPersonControl;

		/// <summary>
		/// These three are captured when a chop starts, so Stop can undo exactly the equipment
		/// change that Choping made.
		/// </summary>
		private int _itemIndx;
		private bool _isEquiped;
		private bool _equipedFromFastSlot;
		private Weapons.AbstractTool _tool;
		
		private GameObject _interactor;

		private StoragesModule _storagesModule => UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
		private PlayerInventoryModule _playerInventoryModule => UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
		private EquipmentModule _equipmentModule => UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
		
		public bool IsConreteTool;

		void Awake() {
			if (_toolsList == null) {
				_toolsList = Definitions.GetAll<ToolsGameItem>();
			}
		}

		bool PlayerHasTool(string toolID) {
			// A tool counts if it is in the inventory, equipped as the weapon, or in the fast
			// slot.
			return _playerInventoryModule.Count(toolID) > 0 || _equipmentModule.IsWeaponEquiped(toolID) || _equipmentModule.IsWeaponInFastSlot(toolID);
		}

		public bool CanChop(bool isSilence) {
			if (IsConreteTool) {
				bool res = PlayerHasTool(RequiredTool);
				if (!res) {
					if (!isSilence) {
						GameItem data = Definitions.Get<GameItem>(RequiredTool);
						HUDView.Notify(GameLocalization.Localize("no_have_tool") + " " + GameLocalization.Localize(data.GetNameKey()), data.LoadIcon());
					}
				}
				return res;
			} else {
				// Example: with MinToolTier 2, tools of the matching type at tier 2 or 3 qualify
				// and a tier 1 tool does not; the first qualifying tool the player owns ends the
				// search.
				for (int i = 0; i < _toolsList.Count; i++)
				{
					ToolsGameItem tglItem = _toolsList[i];
					if (tglItem.ToolType == ToolType && tglItem.Tier >= MinToolTier)
					{
						if (PlayerHasTool(tglItem.Id)) return true;

					}
				}
				// Picks the first qualifying tool definition to name and show in the 'no tool'
				// notification.
				ToolsGameItem missingTool = null;
				for (int i = 0; i < _toolsList.Count; i++)
				{
					missingTool = _toolsList[i];
					if (missingTool.ToolType == ToolType && missingTool.Tier >= MinToolTier) {
						break;
					}
				}

				if (!isSilence) {
					HUDView.Notify(GameLocalization.Localize("no_have_tool") + " " + GameLocalization.Localize(missingTool.GetNameKey()), missingTool.LoadIcon());
				}
				return false;
			}
		}

		public override void Run(GameObject interactor) {
			if (!CanChop(false)) return;
			if (_choping != null) return;
			_interactor = interactor;

			_attacker = interactor.GetComponent<FPCharacterAttacker>();
			_firstPersonControl = interactor.GetComponent<FirstPersonControl>();

			_firstPersonControl.SetMoveStyleRun();
			
			_choping = Choping();
			StartCoroutine(_choping);
			// Losing the target during a chop sets _stopping, which ends the hold loop.
			interactor.GetComponent<InteractionDetector>().OnInterectionLost.AddListener(StopInteraction);
		}

		void StopInteraction(IInteractiveObject interactveObject) {
			_stopping = true;
		}

		IEnumerator Choping() {
			Animator anim = _interactor.GetComponent<Animator>();

			string neededTool = null;
			
			if (IsConreteTool) {
				neededTool = RequiredTool;
			} else {
				// There is no break here, so the last qualifying owned tool in the list is used.
				for (int i = 0; i < _toolsList.Count; i++)
				{
					ToolsGameItem tglItem = _toolsList[i];
					if (tglItem.ToolType == ToolType && tglItem.Tier >= MinToolTier)
					{
						if (PlayerHasTool(tglItem.Id)) {
							neededTool = tglItem.Id;
						} 
					}
				}
			}

			if (neededTool == null) {
				throw new Exception("try to start choping without needed item");
			}
			
			_isEquiped = _equipmentModule.IsWeaponEquiped(neededTool);
			_equipedFromFastSlot = _equipmentModule.IsWeaponInFastSlot(neededTool);
			_itemIndx = _playerInventoryModule.GetIndexOf(neededTool);

			// If the tool is in none of the three places, the coroutine ends before it changes the
			// finder, the view or the equipment.
			if (_itemIndx == -1 && 
				!_isEquiped && !_equipedFromFastSlot) yield break;

			if (PlayerTargetFinder == null) {
				PlayerTargetFinder = _interactor.GetComponent<FPTargetFinder>();
			}
			// Target finding is off for the whole chop; Stop turns it back on unless the control
			// type is AutoHarvester.
			PlayerTargetFinder.enabled = false;

			if (_firstPersonControl == null) {
				_firstPersonControl = _interactor.GetComponent<FirstPersonControl>();
			}

			_firstPersonControl.SetLookAtTarget(LookAtTarget);
			// If the tool was already the equipped weapon, nothing changes; otherwise it is
			// toggled in from the fast slot or equipped from its inventory slot.
			if (!_isEquiped) {
				if (_equipedFromFastSlot) {
					_equipmentModule.UseFastUsageSlot();
				} else {
					_equipmentModule.EquipWeapon(StoragesModule.InventoryId, _itemIndx);
				}
			}

			// Two frames pass before the animator tag is first checked.
			yield return null;
			yield return null;
			while (IsCurrentAnimTag(anim, 0, "Changing")) {
				// The check compares squared distances: with ChopDistance 1.5, the player is
				// pushed forward at 3 units per second while the squared distance is above 2.25.
				if (Vector3.SqrMagnitude(LookAtTarget.position - _firstPersonControl.transform.position) > ChopDistance * ChopDistance) {
					_firstPersonControl.transform.position += _firstPersonControl.transform.forward * 3f * Time.deltaTime;
				}
				yield return null;
			}

			// Turns on the attacker's use input, so the tool is used once the equip animation is
			// done.
			_attacker.SetUseInputs(true);
			yield return null;
			yield return null;
			while (IsCurrentAnimTag(anim, 0, "Using")) {
				if (Vector3.SqrMagnitude(LookAtTarget.position - _firstPersonControl.transform.position) > ChopDistance * ChopDistance) {
					_firstPersonControl.transform.position += _firstPersonControl.transform.forward * 3f * Time.deltaTime;
				}

				yield return null;
			}

			// The hold loop runs while Interact is held, no stop was requested and the tool is
			// still equipped; the approach here is slower, at 1 unit per second.
			while (CustomInput.CustomButton.AllButtons["Interact"].GetButton() && !_stopping && _equipmentModule.IsWeaponEquiped(neededTool)) {
				_attacker.SetUseInputs(true);
				if (Vector3.SqrMagnitude(LookAtTarget.position - _firstPersonControl.transform.position) > ChopDistance * ChopDistance) {
					_firstPersonControl.transform.position += _firstPersonControl.transform.forward * 1f * Time.deltaTime;
				}
				yield return null;
			}
			// Cleared before Stop, so IsChopping turns false and a new Run is accepted.
			_choping = null;
			Stop();
		}

		bool IsCurrentAnimTag(Animator anim, int layer, string tag) {
			// A state that is only being entered also counts, because the next state is checked as
			// well.
			return anim.GetCurrentAnimatorStateInfo(layer).IsTag(tag) || anim.GetNextAnimatorStateInfo(layer).IsTag(tag);
		}

		public void Stop() {
			// A null attacker means there is no chop to undo; since Stop clears it, a second call
			// does nothing.
			if (_attacker == null) return;
			_attacker.SetUseInputs(false);

			if (!_isEquiped) {
				if (_equipedFromFastSlot) {
					_equipmentModule.UseFastUsageSlot();
				} else {
					// The saved slot is equipped again only if it is now empty or holds a tool, so
					// a slot that another item has since filled is left alone.
					SharedLogic.ConcreteSharedLogic.src.Modules.IStorage inventory = _storagesModule.GetById(StoragesModule.InventoryId);
					SharedLogic.ConcreteSharedLogic.Items.GameItemsStack stack = inventory.GetAt(_itemIndx);
					if (stack.IsEmpty() || Definitions.Get<GameItem>(stack.ItemId).GetType() == typeof(ToolsGameItem)) {
						_equipmentModule.EquipWeapon(StoragesModule.InventoryId, _itemIndx);
					}
				}
			}

			if (_interactor != null) {
				_interactor.GetComponent<InteractionDetector>().OnInterectionLost.RemoveListener(StopInteraction);
			}

			if (_firstPersonControl != null) {
				_firstPersonControl.SetLookAtTarget(null);
			}

			// Target finding stays off while the player is under AutoHarvester control.
			if (PlayerTargetFinder != null && _firstPersonControl.CurrentControlType != FirstPersonControl.ControlType.AutoHarvester) {
				PlayerTargetFinder.enabled = true;
			}

			_attacker = null;
			_stopping = false;
		}

		public bool IsChopping() {
			return _choping != null;
		}
		
		void OnDestroy() {
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			AutoHarvestObject.Interactions.Add(this);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			AutoHarvestObject.Interactions.Remove(this);
		}

		public void OnFinish() {
			OnTutorChop();
		}
	}


}
