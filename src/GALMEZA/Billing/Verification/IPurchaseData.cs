/*
 * Describes a purchase: its token, a settable payment id, its type and its request encoding.
 */
namespace GALMEZA.Billing.Verification
{
    public interface IPurchaseData
    {
        string Token { get; }

        long PaymentID { get; set; }

        PurchaseType Type { get; }

        byte[] ToBytes(byte applicationID);
    }
}
