/*
 * Callback signature that takes a Timer as its only argument.
 */
namespace GALMEZA.Billing.Verification
{
    public delegate void OnTimerCompleteCallback(Timer timer);
}
