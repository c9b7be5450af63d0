/*
 * Declares no members, so it only marks a type as a verificator.
 */
namespace GALMEZA.Billing.Verification
{
    public interface IVerificator
    {
    }
}
