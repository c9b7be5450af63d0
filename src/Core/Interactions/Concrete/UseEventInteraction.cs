/*
 * Passes each Run on to an event set up in the inspector, giving the interactor GameObject to
 * every listener.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Interactions.Concrete {
	public class UseEventInteraction : AbstractInteraction {

		[SerializeField]
		private UseActionEvent _useAction;

		public override void Run(GameObject interactor) {
			_useAction.Invoke(interactor);;
		}
	}

	/// <summary>
	/// A concrete, non-generic subclass, so Unity can serialize the event field and show it in the
	/// inspector.
	/// </summary>
	[Serializable]
	public class UseActionEvent : UnityEvent<GameObject> {}
}
