/*
 * Wakes listeners near a point: a physics sphere query collects the colliders within the radius on
 * the chosen layers. Each collider whose transform is exactly a registered AbstractNoizable's
 * transform makes that noizable Listen.
 */
using Core.Noize;
using UnityEngine;

namespace Core.Commands
{
    public class CmdNoize : Command
    {
        /// <summary>
        /// The query reuses this buffer, so it counts at most 100 colliders and drops any beyond
        /// that.
        /// </summary>
        private readonly Collider[] _hits = new Collider[100];
        private readonly float _radius;
        private readonly LayerMask _layers;

        private readonly Transform _targetTransform;      

        private CmdNoize(Transform targetTransform, float radius, LayerMask layers)
        {
            _targetTransform = targetTransform;
            _radius = radius;
            _layers = layers;
        }

        public static CmdNoize Get(Transform targetTransform, float radius, LayerMask layers)
        {
            return new CmdNoize(targetTransform, radius, layers);
        }

        public override void Execute()
        {
            var hitCount = 
                Physics.OverlapSphereNonAlloc(_targetTransform.position, _radius, _hits, _layers, QueryTriggerInteraction.Ignore);

            for (int i = 0; i < hitCount; i++)
            {
                for (int j = 0; j < AbstractNoizable.NoizablesCache.Count; j++)
                {
                    // The transforms must match exactly, so a collider on a child object does not
                    // reach its parent's noizable, and two colliders on one transform call Listen
                    // twice.
                    if(AbstractNoizable.NoizablesCache[j].transform == _hits[i].transform)
                    {
                        AbstractNoizable.NoizablesCache[j].Listen();
                        break;
                    }      
                }
            }
        }

        public override void Undo()
        {
            // Unpredictable sound, can't be undoed
        }
    }
}
