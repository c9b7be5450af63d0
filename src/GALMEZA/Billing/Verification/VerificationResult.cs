namespace GALMEZA.Billing.Verification
{
    // The server's status codes: byte 1 of a verify answer.
    public enum VerificationResult : byte
    {
        Error = 0,
        TryAgain = 1,
        Success = 2
    }
}
