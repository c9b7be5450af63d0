/*
 * Shows an icon for the interaction that is currently selected. Start maps each configured
 * IconInteractionType to its sprite, and a later entry for the same type overwrites an earlier
 * one. Every Update sets the image to the sprite for CurrentSelected's icon type, or to the
 * default sprite when nothing is selected or the type has no mapping.
 */
using System.Collections.Generic;
using Core.Interactions;
using UnityEngine;
using UnityEngine.UI;

public class InteractionImageSwitcher : MonoBehaviour {
	[SerializeField]
	private InteractionImage _defaultInteraction;
	[SerializeField]
	private List<InteractionImage> _interactionImages;
	[SerializeField]
	private Image _interactionImage;
	private AbstractInteraction _currentInteraction;
	private readonly Dictionary< IconInteractionType, Sprite > _cachedImages = new Dictionary<IconInteractionType, Sprite>();
	
	private void Start() {
		foreach (InteractionImage interactionImage in _interactionImages) {
			_cachedImages[interactionImage._InteractionType] = interactionImage._interactionSprite;
		}
	}

	void Update () {
		_currentInteraction = AbstractInteraction.CurrentSelected;
		if (_currentInteraction == null || !_cachedImages.ContainsKey(_currentInteraction._currentIconInteraction)) {
			_interactionImage.sprite = _defaultInteraction._interactionSprite;
			return;
		}

		_interactionImage.sprite = _cachedImages[_currentInteraction._currentIconInteraction];
	}
}

/// <summary>
/// An inspector entry that links one sprite to one icon type; Start reads these into the lookup
/// table.
/// </summary>
[System.Serializable]
class InteractionImage {
	public Sprite _interactionSprite;
	public IconInteractionType _InteractionType;
}
