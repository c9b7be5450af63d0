namespace GALMEZA.Billing.Verification
{
    // The server's store codes: the last byte of a registration.
    public enum StoreType : byte
    {
        GooglePlay = 1
    }
}
