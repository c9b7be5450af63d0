using System;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.CrossPromo.UI
{
    /// <summary>
    /// Shows one banner: the banner button reports a click on it, the close button hides the view
    /// and reports the close. Each Show replaces the previous banner and callbacks.
    /// </summary>
    public class BannerView : MonoBehaviour
    {
        public Image BannerImage;
        public Button BannerButton;
        public Button CloseButton;

        private BannerInfo _banner;
        private Action<BannerInfo> _clickCallback;
        private Action<BannerInfo> _closeCallback;

        private void Start()
        {
            BannerButton.onClick.AddListener(() => _clickCallback?.Invoke(_banner));
            CloseButton.onClick.AddListener(Close);
        }

        public BannerView Show(Sprite sprite, BannerInfo banner)
        {
            BannerImage.sprite = sprite;
            _banner = banner;
            gameObject.SetActive(true);
            return this;
        }

        public BannerView OnClick(Action<BannerInfo> clickCallback)
        {
            _clickCallback = clickCallback;
            return this;
        }

        public BannerView OnClose(Action<BannerInfo> closeCallback)
        {
            _closeCallback = closeCallback;
            return this;
        }

        private void Close()
        {
            gameObject.SetActive(false);
            _closeCallback?.Invoke(_banner);
        }
    }
}
