using UnityEngine;

namespace SimpleUI.Inventory
{
    public enum InventoryViewContext
    {
        PlayerDoll,
        Container,
        Trade
    }

    /// <summary>
    /// The inventory window, shown for the player's own page, a container or a trader.
    /// </summary>
    public partial class InventoryView : MonoBehaviour
    {
        private InventoryViewContext _context;

        public void Show(InventoryViewContext context)
        {
            _context = context;
            SimpleUI.Instance.Show<InventoryView>();
        }

        public void ShowWithTrade()
        {
            Show(InventoryViewContext.Trade);
        }
    }
}
