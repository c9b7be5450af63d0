using ConcreteSharedLogic.src;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    /// <summary>
    /// The loading overlay: shows what the cloud save is doing (InfoStatus) until the logic is
    /// initialized, and a warning once the game has been offline for
    /// TimeToShowWarningWirhoutInternet seconds.
    /// </summary>
    public class StatusesShower : SingletonMonoBehaviour<StatusesShower>
    {
        [SerializeField] private Text _status;

        private UnitySharedLogic _source;

        public void Init(UnitySharedLogic source)
        {
            _source = source;
            if (_status == null)
                _status = gameObject.AddComponent<Text>();
        }

        private void Update()
        {
            if (_source == null)
                return;
            if (_source.WithoutInternetTime >= UnitySharedLogic.TimeToShowWarningWirhoutInternet)
                _status.text = GameLocalization.Localize("no_internet_warning");
            else
                _status.text = _source.IsInitialized ? string.Empty : _source.InfoStatus;
        }
    }
}
