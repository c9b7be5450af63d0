// The game scene's objects, as the scene holds them, and the prefabs that Resources.Load hands out.
using GALMEZA.Billing.Verification;
using UnityEngine;

namespace Host
{
    public static class GameScene
    {
        public static void RegisterPrefabs()
        {
        }

        public static void Build()
        {
            new GameObject("Verify").AddComponent<Verify>();
            new GameObject("BillingVerificator").AddComponent<BillingVerificator>();
        }
    }
}
