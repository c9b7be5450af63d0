using Core.Interactions;
using UnityEngine;

/// <summary>
/// The training pirate of the tutorial island. At zero health it lies dead and the interaction on
/// it, off while it is alive, lets the player open its loot.
/// </summary>
public class TutorIslandMob : MonoBehaviour
{
    public float Health = 100;
    private bool _isDead;

    private void Update()
    {
        if (Health <= 0 && !_isDead)
        {
            SetDead();
        }
    }

    /// <summary>
    /// Puts the pirate straight into its dead, lootable state, giving no experience.
    /// </summary>
    public void ForceSetDeadWithoutXP()
    {
        Health = 0;
        SetDead();
    }

    private void SetDead()
    {
        _isDead = true;
        GetComponent<Core.Character.AI.HumanoidTutorInput>().IsActive = false;
        GetComponent<AbstractInteraction>().enabled = true;
    }
}
