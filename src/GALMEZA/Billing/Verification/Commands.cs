namespace GALMEZA.Billing.Verification
{
    // The server's command codes: byte 0 of each request. An answer starts with the register or the verify
    // transaction code, for subscriptions too.
    public enum Commands : byte
    {
        RegisterTransactionAndReturnPaymentID = 1,
        RegisterSubscriptionAndReturnPaymentID = 2,
        VerifyTransactionCommand = 3,
        VerifySubscription = 4
    }
}
