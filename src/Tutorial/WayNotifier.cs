using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// Lays a trail of markers from one point to another, drawn once. The markers are children of
    /// this object, so destroying it removes the trail.
    /// </summary>
    public class WayNotifier : MonoBehaviour
    {
        /// <summary>
        /// Puts a marker every step units from 'from' toward 'to', at most maxCount of them;
        /// animated markers bob and turn.
        /// </summary>
        public void ShowWay(Vector3 from, Vector3 to, float step, float maxCount, bool animated)
        {
            var distance = Vector3.Distance(from, to);
            var direction = (to - from).normalized;
            for (var i = 1; i <= maxCount && i * step < distance; i++)
            {
                var mark = new GameObject("WayMark");
                mark.transform.SetParent(transform);
                mark.transform.position = from + direction * (i * step);
                if (animated)
                {
                    mark.AddComponent<TargetMoverRotator>();
                }
            }
        }
    }
}
