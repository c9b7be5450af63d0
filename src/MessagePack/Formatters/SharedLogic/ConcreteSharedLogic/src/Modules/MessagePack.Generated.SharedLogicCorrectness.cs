/*
 * Converts twelve module-state types to and from MessagePack arrays, one formatter class per type,
 * all following one pattern. Serialize writes a single nil byte for null; otherwise it writes a
 * fixed-count array header and then each member in a set order, and returns the bytes added.
 * Deserialize reads members by array index into locals and skips indices it does not know. Only
 * then does it build the object through the parameterless constructor. Plain numbers and flags use
 * MessagePackBinary readers and writers directly, while SafeLong, SafeInt, TutorialStep, the list
 * and the dictionaries are handed to formatters the resolver supplies, so nesting runs through
 * that resolver. The classes hold no state and never call one another directly.
 */
namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules
{
    using System;
    using MessagePack;

    /// <summary>
    /// Handles a type with no serialized members: Serialize writes an empty array, and Deserialize
    /// returns a new object whatever the array holds.
    /// </summary>
    public sealed class EmptyStateFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState>
    {

        public EmptyStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // Null is written as one nil byte. A non-null value is only the header with count 0,
            // so it also takes one byte, differing from nil only in which byte it is.
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 0);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // readSize = 1 matches the single nil byte that Serialize writes for null.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // No index has a case here, so every element of a non-empty array goes to the default
            // branch. For example, a 3-element array skips all three, and readSize then covers the
            // header plus those three blocks.
            for (int i = 0; i < length; i++)
            {

                switch (i)
                {
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            // readSize is reset after the loop so it reports the whole array, not just the last
            // element skipped.
            readSize = offset - startOffset;

            // Nothing from the payload reaches the result; the new instance is whatever the
            // constructor produces.
            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState();
            return result;
        }
    }

    /// <summary>
    /// Stores AmountOfMoney, a SafeLong, as the only element of a one-element array and leaves its
    /// encoding to the resolver.
    /// </summary>
    public sealed class MoneyModuleStateFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState>
    {

        public MoneyModuleStateFormatter()
        {
        }

        /// <summary>
        /// Returns the bytes added: the one-byte header plus whatever the SafeLong formatter
        /// reports.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // GetFormatterWithVerify throws when the resolver has no formatter for SafeLong, so
            // the resolver passed in must know that type. The bytes written here are whatever that
            // formatter produces, and its return value moves offset past them.
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeLong>().Serialize(ref bytes, offset, value.AmountOfMoney, formatterResolver);
            return offset - startOffset;
        }

        /// <summary>
        /// Mirrors Serialize: index 0 goes to the SafeLong formatter, and later indices are
        /// skipped.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // If the array is empty, the loop never runs and AmountOfMoney is set to
            // default(SafeLong).
            global::SharedLogic.SafeLong __AmountOfMoney__ = default(global::SharedLogic.SafeLong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The nested formatter sets readSize to the bytes it consumed, and the
                        // shared offset update after the switch uses that value to step past it.
                        __AmountOfMoney__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeLong>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            // Covers the header, the SafeLong block and any skipped elements, measured from
            // startOffset.
            readSize = offset - startOffset;

            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState();
            result.AmountOfMoney = __AmountOfMoney__;
            return result;
        }
    }

    /// <summary>
    /// Encodes the StartGiftSended flag as the only array element.
    /// </summary>
    public sealed class ProVersionStateFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState>
    {

        public ProVersionStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // A MessagePack boolean is one byte, so a non-null value takes two bytes in all: the
            // header and the flag.
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.StartGiftSended);
            return offset - startOffset;
        }

        /// <summary>
        /// Reads the flag from index 0 and skips anything after it.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // An empty array leaves StartGiftSended false.
            bool __StartGiftSended__ = default(bool);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __StartGiftSended__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            // Recomputed so that it spans the header and every element, not just the flag.
            readSize = offset - startOffset;

            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState();
            result.StartGiftSended = __StartGiftSended__;
            return result;
        }
    }

    /// <summary>
    /// Stores Version as the only array element, using a 16-bit unsigned width on both sides.
    /// </summary>
    public sealed class SavesMigrationModuleStateFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState>
    {

        public SavesMigrationModuleStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // Version is a ushort, so it ranges from 0 to 65535; ReadUInt16 in Deserialize reads
            // it back at the same width.
            offset += global::MessagePack.MessagePackBinary.WriteUInt16(ref bytes, offset, value.Version);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // An empty array yields Version 0.
            ushort __Version__ = default(ushort);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __Version__ = global::MessagePack.MessagePackBinary.ReadUInt16(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            // Total bytes from startOffset, so the caller's next read begins right after this
            // array.
            readSize = offset - startOffset;

            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState();
            result.Version = __Version__;
            return result;
        }
    }

    /// <summary>
    /// Writes three members as an array: StartRefresh as a 64-bit integer, then PurchaseTimes and
    /// Id as 32-bit integers.
    /// </summary>
    public sealed class ShopElementFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>
    {

        public ShopElementFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            // Count 3 must equal the number of writes below. Index 0 is StartRefresh, 1 is
            // PurchaseTimes and 2 is Id, matching the cases in Deserialize.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            // StartRefresh is a long and keeps its full 64-bit range; ReadInt64 reads it back.
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartRefresh);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.PurchaseTimes);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Id);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // All three locals start at 0, so any index missing from the payload leaves its field
            // at 0.
            long __StartRefresh__ = default(long);
            int __PurchaseTimes__ = default(int);
            int __Id__ = default(int);

            // For example, a 2-element array sets StartRefresh and PurchaseTimes and leaves Id at
            // 0. A 4-element array fills all three and skips the fourth through ReadNextBlock.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __StartRefresh__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 1:
                        __PurchaseTimes__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        __Id__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            readSize = offset - startOffset;

            // Fields are assigned only after the loop, so a read that throws midway returns no
            // object at all.
            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement();
            result.StartRefresh = __StartRefresh__;
            result.PurchaseTimes = __PurchaseTimes__;
            result.Id = __Id__;
            return result;
        }
    }

    /// <summary>
    /// Wraps the AllElements list as a one-element array and hands the list itself to the formatter
    /// the resolver returns for List&lt;ShopElement&gt;.
    /// </summary>
    public sealed class AllShopElementsFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements>
    {

        public AllShopElementsFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // How the list and its entries are encoded is decided by the formatters the resolver
            // returns. Their returned size moves offset past the whole list.
            offset += formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>>().Serialize(ref bytes, offset, value.AllElements, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // If the outer array is empty, AllElements stays null rather than becoming an empty
            // list.
            System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement> __AllElements__ = default(System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // readSize from the list formatter covers the whole list, including its
                        // entries, so the offset update skips it in one step.
                        __AllElements__ = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            readSize = offset - startOffset;

            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements();
            result.AllElements = __AllElements__;
            return result;
        }
    }

    /// <summary>
    /// Stores Value, a SafeInt, as the only array element, with its encoding handled by the
    /// resolver.
    /// </summary>
    public sealed class SkillpointsStateFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState>
    {

        public SkillpointsStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // Throws, through GetFormatterWithVerify, if the resolver has no SafeInt formatter;
            // otherwise the bytes added are that formatter's count.
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeInt>().Serialize(ref bytes, offset, value.Value, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // An empty array leaves Value at default(SafeInt).
            global::SharedLogic.SafeInt __Value__ = default(global::SharedLogic.SafeInt);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The nested formatter's readSize feeds the offset update after the
                        // switch, so any element after index 0 is read from the right position.
                        __Value__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeInt>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            readSize = offset - startOffset;

            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState();
            result.Value = __Value__;
            return result;
        }
    }

    /// <summary>
    /// Wraps the StaticticItem dictionary, with int keys and int values, as a single array element.
    /// </summary>
    public sealed class StatisticElementFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>
    {

        public StatisticElementFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The dictionary's encoding, including how a null dictionary is written, is left to
            // the resolver's Dictionary<int, int> formatter.
            offset += formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<int, int>>().Serialize(ref bytes, offset, value.StaticticItem, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // If the outer array is empty, StaticticItem stays null rather than becoming an empty
            // dictionary.
            System.Collections.Generic.Dictionary<int, int> __StaticticItem__ = default(System.Collections.Generic.Dictionary<int, int>);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __StaticticItem__ = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<int, int>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            readSize = offset - startOffset;

            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement();
            result.StaticticItem = __StaticticItem__;
            return result;
        }
    }

    /// <summary>
    /// Writes two members as an array: StatisticDictionary, mapping ActionType to StatisticElement,
    /// then TemporaryStats, mapping TemporaryStats keys to int.
    /// </summary>
    public sealed class StatisticFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic>
    {

        public StatisticFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            // Index 0 holds StatisticDictionary. Its StatisticElement values are formatted by
            // whatever the resolver supplies for that type, so this value nests inside the array.
            offset += formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>>().Serialize(ref bytes, offset, value.StatisticDictionary, formatterResolver);
            // Index 1 holds TemporaryStats; Deserialize reads the two dictionaries in this same
            // order.
            offset += formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, int>>().Serialize(ref bytes, offset, value.TemporaryStats, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // Both dictionaries default to null, so an element absent from the payload leaves its
            // property null.
            System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement> __StatisticDictionary__ = default(System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>);
            System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, int> __TemporaryStats__ = default(System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, int>);

            // For example, a 1-element array fills StatisticDictionary and leaves TemporaryStats
            // null, and a 3-element array skips index 2.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __StatisticDictionary__ = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __TemporaryStats__ = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, int>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            readSize = offset - startOffset;

            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic();
            result.StatisticDictionary = __StatisticDictionary__;
            result.TemporaryStats = __TemporaryStats__;
            return result;
        }
    }

    /// <summary>
    /// Wraps the Storages dictionary, keyed by int with GameItemStorage values, as a single array
    /// element.
    /// </summary>
    public sealed class StoragesModuleStateFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState>
    {

        public StoragesModuleStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // Each GameItemStorage value is encoded by whatever formatter the resolver provides
            // for that type. This call throws if the resolver cannot supply the dictionary
            // formatter.
            offset += formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Items.GameItemStorage>>().Serialize(ref bytes, offset, value.Storages, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // An empty outer array leaves Storages null.
            System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Items.GameItemStorage> __Storages__ = default(System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Items.GameItemStorage>);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __Storages__ = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Items.GameItemStorage>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            readSize = offset - startOffset;

            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState();
            result.Storages = __Storages__;
            return result;
        }
    }

    /// <summary>
    /// Writes three members as an array: LastTradeIdHashName and LastTradeId as 32-bit integers,
    /// then the Rewards dictionary through the resolver.
    /// </summary>
    public sealed class TradeIslandModuleStateFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState>
    {

        public TradeIslandModuleStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            // Count 3 matches the three writes below, in the order the cases in Deserialize
            // expect.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.LastTradeIdHashName);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.LastTradeId);
            offset += formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<int, int>>().Serialize(ref bytes, offset, value.Rewards, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            int __LastTradeIdHashName__ = default(int);
            int __LastTradeId__ = default(int);
            // Rewards stays null if the array has fewer than three elements, while the two
            // integers default to 0.
            System.Collections.Generic.Dictionary<int, int> __Rewards__ = default(System.Collections.Generic.Dictionary<int, int>);

            // Indices 0 and 1 use ReadInt32 directly, and index 2 uses the resolver's dictionary
            // formatter. Each branch sets readSize, so the shared offset update works for both
            // kinds.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __LastTradeIdHashName__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        __LastTradeId__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        __Rewards__ = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<int, int>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            // Spans everything from startOffset, including the Rewards dictionary and any skipped
            // elements.
            readSize = offset - startOffset;

            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState();
            result.LastTradeIdHashName = __LastTradeIdHashName__;
            result.LastTradeId = __LastTradeId__;
            result.Rewards = __Rewards__;
            return result;
        }
    }

    /// <summary>
    /// Writes two members as an array: CurrentStep, a TutorialStep, then ExtentedStepData, a
    /// dictionary from TutorialStep to short.
    /// </summary>
    public sealed class TutorialStateFormatter : global::MessagePack.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState>
    {

        public TutorialStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null) return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            int startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            // CurrentStep goes through the resolver rather than a direct write, so its byte form
            // depends on the TutorialStep formatter that the resolver returns.
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>().Serialize(ref bytes, offset, value.CurrentStep, formatterResolver);
            // ExtentedStepData uses TutorialStep keys, the same type as CurrentStep, and 16-bit
            // short values.
            offset += formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, short>>().Serialize(ref bytes, offset, value.ExtentedStepData, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // Missing elements leave CurrentStep at default(TutorialStep) and ExtentedStepData
            // null.
            global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep __CurrentStep__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep);
            System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, short> __ExtentedStepData__ = default(System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, short>);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The step and the dictionary are read in the same order Serialize wrote
                        // them, and each reports its size through readSize.
                        __CurrentStep__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __ExtentedStepData__ = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, short>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            readSize = offset - startOffset;

            // The object is created only after the loop, so a read that throws midway never yields
            // a half-filled TutorialState.
            var result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState();
            result.CurrentStep = __CurrentStep__;
            result.ExtentedStepData = __ExtentedStepData__;
            return result;
        }
    }

}
