/*
 * Holds one store purchase as plain settable properties, so XmlSerializer can rebuild it through
 * the parameterless constructor. It also encodes the purchase into the register command that the
 * billing server answers with a payment ID. PaymentID stays 0 until that reply fills it in.
 */
using System;
using System.IO;
using System.Text;

namespace GALMEZA.Billing.Verification
{
    [Serializable]
    public class VerificationData : IPurchaseData
    {
        public VerificationData(string productID, string token, string transactionId, string email, bool isPurchasedByStore, PurchaseType type, StoreType store)
        {
            ProductID = productID;
            Token = token;
            Email = email;
            IsPurchasedByStore = isPurchasedByStore;
            Type = type;
            Store = store;
            TransactionID = transactionId;
        }

        /// <summary>
        /// Needed by XmlSerializer when restoring saved snapshots.
        /// </summary>
        public VerificationData()
        {
        }

        public string Email
        {
            get;
            set;
        }

        public string ProductID
        {
            get;
            set;
        }

        public string Token
        {
            get;
            set;
        }

        public bool IsPurchasedByStore
        {
            get;
            set;
        }

        public PurchaseType Type
        {
            get;
            set;
        }

        public StoreType Store
        {
            get;
            set;
        }

        public long PaymentID
        {
            get;
            set;
        }

        public string TransactionID
        {
            get;
            set;
        }

        /// <summary>
        /// Layout: command byte, 1-byte email length, email, 2-byte big-endian token length, token,
        /// 1-byte product ID length, product ID, then application ID, consumable flag and store
        /// byte. Example: a 5-byte email, 300-byte token and 4-byte product ID give
        /// 1+1+5+2+300+1+4+3 = 317 bytes, with the token length written as 0x01 0x2C.
        /// </summary>
        public byte[] ToBytes(byte applicationID)
        {
            string currEmail = Email;
            string currToken = Token;
            string currProductId = ProductID;
            // Subscriptions use the subscription register command; every other type uses the
            // transaction one, with the consumable flag telling them apart.
            byte currProductType = Type == PurchaseType.Subscription ? (byte)Commands.RegisterSubscriptionAndReturnPaymentID : (byte)Commands.RegisterTransactionAndReturnPaymentID;
            byte isConsumable = Type == PurchaseType.Consumable ? (byte)1 : (byte)0;

            var enc = Encoding.UTF8;
            int length = 1;

            // Only one length byte is used, so the email must fit in 255 UTF-8 bytes; the cast
            // keeps just the low 8 bits. A null Email makes Encoding throw.
            byte[] emailLength = new byte[] { (byte)enc.GetByteCount(currEmail) };
            length += sizeof(byte);
            byte[] emailBytes = enc.GetBytes(currEmail);
            length += emailBytes.Length;

            byte[] tokenLength = new byte[] { (byte)(enc.GetByteCount(currToken) >> 8), (byte)enc.GetByteCount(currToken) };
            length += sizeof(short);
            byte[] tokenBytes = enc.GetBytes(currToken);
            length += tokenBytes.Length;

            byte[] productIdLength = new byte[] { (byte)enc.GetByteCount(currProductId) };
            length += sizeof(byte);
            byte[] productIdBytes = enc.GetBytes(currProductId);
            length += productIdBytes.Length;

            // Covers the three trailing single bytes: application ID, consumable flag and store.
            length += 3;

            using (MemoryStream stream = new MemoryStream(length))
            {
                stream.WriteByte(currProductType);
                stream.Write(emailLength, 0, emailLength.Length);
                stream.Write(emailBytes, 0, emailBytes.Length);
                stream.Write(tokenLength, 0, tokenLength.Length);
                stream.Write(tokenBytes, 0, tokenBytes.Length);
                stream.Write(productIdLength, 0, productIdLength.Length);
                stream.Write(productIdBytes, 0, productIdBytes.Length);
                stream.WriteByte(applicationID);
                stream.WriteByte(isConsumable);
                stream.WriteByte((byte)Store);
                return Utils.EncryptCommand(stream.GetBuffer());
            }
        }
    }
}
