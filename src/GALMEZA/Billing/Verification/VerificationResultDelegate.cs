/*
 * Callback that carries a verification status and the purchase it concerns.
 */
namespace GALMEZA.Billing.Verification
{
    public delegate void VerificationResultDelegate(VerificationResult result, IPurchaseData data);
}
