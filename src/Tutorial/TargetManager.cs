/*
 * Scene component that keeps named references to tutorial objects and spawns and clears tutorial
 * target markers. Named units come from the serialized list plus any added at runtime with
 * AddUnit, and they are looked up by exact name. CreateTarget instantiates a marker and, when
 * given a parent, a ground effect. Both are tracked so DeleteAllTargets can destroy them together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tutorial
{
    public class TargetManager : MonoBehaviour
    {
        /// <summary>
        /// Serialized name-object pairs; AddUnit appends to this list without checking for an
        /// existing name.
        /// </summary>
        [SerializeField] private List<TargetUnit> _targetUnits;
        [SerializeField] private GameObject _tutTargetPref;
        [SerializeField] private GameObject _tutEffectPrefs;
        private List<GameObject> _tutTargetObjects = new List<GameObject>();

        public void AddUnit(string unitName, GameObject obj)
        {
            var unit = new TargetUnit(unitName, obj);
            _targetUnits.Add(unit);
        }

        public GameObject GetTargetObj(string name)
        {
            var unit = GetTargetUnit(name);
            if (unit != null)
            {
                return unit.GetTargetObj();
            }
            
            return null;
        }

        /// <summary>
        /// Linear search that returns the earliest unit whose name matches, so with duplicate names
        /// the one added first wins. No match gives null, which GetTargetObj passes on.
        /// </summary>
        private TargetUnit GetTargetUnit(string name)
        {
            for (int i = 0; i < _targetUnits.Count; i++)
            {
                if (_targetUnits[i].IsCorrectTarget(name))
                {
                    return _targetUnits[i];
                }
            }

            return null;
        }

        public void CreateTarget(Vector3 pos, Transform parent)
        {
            var targetObj = Instantiate(_tutTargetPref);
            targetObj.transform.position = pos;
            targetObj.transform.SetParent(parent);
            // Under a parent, keeps only the height from the world position; X and Z are set to
            // the parent's centre. With no parent the marker stays where it was put.
            if (parent != null)
                targetObj.transform.localPosition = new Vector3(0, targetObj.transform.localPosition.y, 0);
            _tutTargetObjects.Add(targetObj);

            if (parent == null)
            {
                return;
            }

            // Ground effect for parented markers. A ray cast straight down from the marker
            // position, up to 10 units, on the Island layer and ignoring triggers gives the ground
            // point. The effect is then centred under the parent and tilted -90 degrees on X
            // relative to the parent's rotation.
            var effectObj = Instantiate(_tutEffectPrefs);
            RaycastHit hit;
            Physics.Raycast(pos, -Vector3.up, out hit, 10, LayerMask.GetMask("Island"), QueryTriggerInteraction.Ignore);
            effectObj.transform.position = hit.point;
            effectObj.transform.SetParent(parent);
            effectObj.transform.localPosition = new Vector3(0, effectObj.transform.localPosition.y, 0);
            effectObj.transform.eulerAngles = parent.transform.eulerAngles + new Vector3(-90, 0, 0);
            _tutTargetObjects.Add(effectObj);
        }

        /// <summary>
        /// Destroys every tracked marker and effect, then empties the list so the next CreateTarget
        /// starts a new set.
        /// </summary>
        public void DeleteAllTargets()
        {
            for (int i = 0; i < _tutTargetObjects.Count; i++)
            {
                Destroy(_tutTargetObjects[i]);
            }
            
            _tutTargetObjects.Clear();
        }


        [System.Serializable]
        private class TargetUnit
        {
            [SerializeField] private string _name;
            [SerializeField] private GameObject _targetObj;

            public TargetUnit(string name, GameObject obj)
            {
                _name = name;
                _targetObj = obj;
            }

            public bool IsCorrectTarget(string name)
            {
                // Exact, case-sensitive comparison of the two names.
                return _name.Equals(name);
            }

            public GameObject GetTargetObj()
            {
                return _targetObj;
            }
        }
    }
}
