/*
 * A serializable UnityEvent carrying the IInteractiveObject that was found or lost, which
 * InteractionDetector may pass as null.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Interactions {
	[Serializable]
	public class InterectiveObjectEvent : UnityEvent<IInteractiveObject> { }
}
