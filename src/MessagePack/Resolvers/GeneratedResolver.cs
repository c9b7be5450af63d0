/*
 * Maps each save-state type to its formatter for MessagePack. GeneratedResolver asks the helper
 * once per type T, through the static constructor of FormatterCache<T>, and keeps the result,
 * which is null for an unknown type. The helper turns a Type into a small integer through its
 * lookup table, and a switch builds a new formatter for that integer. SharedLogicResolver falls
 * back to StandardResolver whenever the generated resolver returns null.
 */
namespace MessagePack.Resolvers
{
    using System;
    using MessagePack;

    public class GeneratedResolver : global::MessagePack.IFormatterResolver
    {
        public static readonly global::MessagePack.IFormatterResolver Instance = new GeneratedResolver();

        /// <summary>
        /// The constructor is private, so Instance is the only GeneratedResolver.
        /// </summary>
        GeneratedResolver()
        {

        }

        public global::MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>()
        {
            // Each closed FormatterCache<T> is a separate class whose static constructor the
            // runtime runs once, on first use, so the lookup and the construction below happen
            // once per type.
            return FormatterCache<T>.formatter;
        }

        static class FormatterCache<T>
        {
            /// <summary>
            /// Written only by the static constructor, and left null for a type with no generated
            /// formatter.
            /// </summary>
            public static readonly global::MessagePack.Formatters.IMessagePackFormatter<T> formatter;

            static FormatterCache()
            {
                var f = GeneratedResolverGetFormatterHelper.GetFormatter(typeof(T));
                if (f != null)
                {
                    // The cast holds only while each lookup entry and its switch case name the
                    // same type. A mismatch throws here, and the runtime then reports a
                    // TypeInitializationException on every use of this FormatterCache<T>.
                    formatter = (global::MessagePack.Formatters.IMessagePackFormatter<T>)f;
                }
            }
        }
    }

    internal static class GeneratedResolverGetFormatterHelper
    {
        static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup;

        static GeneratedResolverGetFormatterHelper()
        {
            // Keys run from 0 to 14, matching the capacity of 15. A new type needs an entry here
            // with the next number and a case with that number below.
            lookup = new global::System.Collections.Generic.Dictionary<Type, int>(15)
            {
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState), 0 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState), 1 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState), 2 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState), 3 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement), 4 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements), 5 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState), 6 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement), 7 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic), 8 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState), 9 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState), 10 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState), 11 },
                {typeof(global::ConcreteSharedLogic.Modules.BuildContainer), 12 },
                {typeof(global::SharedLogic.SafeLong), 13 },
                {typeof(global::SharedLogic.SafeInt), 14 },
            };
        }

        internal static object GetFormatter(Type t)
        {
            int key;
            // For a type that is not in the table, null is returned and no formatter is built.
            if (!lookup.TryGetValue(t, out key)) return null;

            // Each call builds a new formatter, and FormatterCache keeps the one result for each
            // type.
            switch (key)
            {
                case 0: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.EmptyStateFormatter();
                case 1: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleStateFormatter();
                case 2: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionStateFormatter();
                case 3: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleStateFormatter();
                case 4: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ShopElementFormatter();
                case 5: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElementsFormatter();
                case 6: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsStateFormatter();
                case 7: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElementFormatter();
                case 8: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.StatisticFormatter();
                case 9: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleStateFormatter();
                case 10: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleStateFormatter();
                case 11: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStateFormatter();
                case 12: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.BuildContainerFormatter();
                case 13: return new global::MessagePack.Formatters.SharedLogic.SafeLongFormatter();
                case 14: return new global::MessagePack.Formatters.SharedLogic.SafeIntFormatter();
                default: return null;
            }
        }
    }

    /// <summary>
    /// The game's resolver: the generated formatters first, then the standard ones (primitives,
    /// collections, enums and [MessagePackObject] classes).
    /// </summary>
    public class SharedLogicResolver : global::MessagePack.IFormatterResolver
    {
        public static readonly global::MessagePack.IFormatterResolver Instance = new SharedLogicResolver();

        /// <summary>
        /// The constructor is private, so Instance is the only SharedLogicResolver.
        /// </summary>
        SharedLogicResolver()
        {
        }

        public global::MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>()
        {
            // For example, for SafeInt the generated side returns SafeIntFormatter. For string it
            // returns null, so StandardResolver supplies the formatter.
            return GeneratedResolver.Instance.GetFormatter<T>() ?? StandardResolver.Instance.GetFormatter<T>();
        }
    }
}
