namespace Core.Interactions {
	/// <summary>
	/// The detector's mode, and the table an interaction is listed in. Default must stay 0.
	/// </summary>
	public enum InteractionType {
		Default = 0,
		Upgrade = 1,
		Destroy = 2
	}

	/// <summary>
	/// Which icon the HUD shows while an interaction is selected.
	/// </summary>
	public enum IconInteractionType {
		Default,
		Pickup,
		Chop,
		Use,
		Trade
	}

	public interface IInteractiveObject { }
}
