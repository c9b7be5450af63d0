/*
 * An immutable trio of verification intervals taken from the server config; FirstMinuteVerifyTime
 * sets, in seconds, how often BillingVerificator re-verifies delayed payments.
 */
namespace GALMEZA.Billing.Verification
{
    public sealed class VerificationTimers
    {
        public readonly float VerifyPaymentTime;
        public readonly float VerifyDelayPaymentTime;
        public readonly float FirstMinuteVerifyTime;

        public VerificationTimers(float paymentTime, float delayPaymentTime, float firstMinuteTime)
        {
            VerifyPaymentTime = paymentTime;
            VerifyDelayPaymentTime = delayPaymentTime;
            FirstMinuteVerifyTime = firstMinuteTime;
        }
    }
}
