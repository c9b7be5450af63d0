/*
 * Pairs a message ID with its encoded command bytes. Equality and hashing use the ID alone, so
 * queues reject a second command with the same ID even when its bytes differ.
 */
namespace GALMEZA.Billing.Verification
{
    public class PaymentNetData
    {
        public readonly string ID;
        public readonly byte[] CommandData;

        public PaymentNetData(string id, byte[] commandData)
        {
            ID = id;
            CommandData = commandData;
        }

        public override int GetHashCode()
        {
            return (ID).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            PaymentNetData other = (obj as PaymentNetData);

            if (other == null)
            {
                return false;
            }

            return ID.Equals(other.ID);
        }
    }
}
