/*
 * Declares an empty class with no state and a constructor that does nothing.
 */
namespace GALMEZA.Billing.Verification
{
    public class CmdProcessor
    {
        public CmdProcessor()
        {
        }
    }
}
