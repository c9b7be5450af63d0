using System.Collections.Generic;
using Core.Character.FirstPersonHands;
using Core.Interactions;
using CustomInput;
using UnityEngine;

/// <summary>
/// Aim assist: while enabled, turns the player's view to the nearest interaction within reach in
/// front of the player, so that InteractionDetector's ray catches it. Disabled while something else
/// sets the look target; lets go of the view while the touchpad is dragged.
/// </summary>
public class FPTargetFinder : MonoBehaviour
{
    [SerializeField] private float _findDistance = 4f;
    [SerializeField] private float _findAngle = 30f;

    private FirstPersonControl _control;
    private Transform _target;

    private void Start()
    {
        _control = GetComponent<FirstPersonControl>();
    }

    private void OnDisable()
    {
        _target = null;
    }

    private void Update()
    {
        Transform best = null;
        float bestDistance = _findDistance;
        foreach (Dictionary<Transform, AbstractInteraction> table in AbstractInteraction.Interactions)
        {
            foreach (Transform candidate in table.Keys)
            {
                Vector3 direction = candidate.position - transform.position;
                float distance = direction.magnitude;
                direction.y = 0f;
                if (distance > bestDistance || Vector3.Dot(transform.forward, direction.normalized) < Mathf.Cos(_findAngle * Mathf.Deg2Rad)) continue;
                best = candidate;
                bestDistance = distance;
            }
        }

        if (CustomTouchpad.IsDragging) best = null;
        if (best == _target) return;
        _target = best;
        _control.SetLookAtTarget(_target);
    }
}
