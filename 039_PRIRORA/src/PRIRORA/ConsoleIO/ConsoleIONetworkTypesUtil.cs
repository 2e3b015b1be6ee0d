/*
 * Makes the Families enum event-arg types and DomainNamesValueEventArgs known as subtypes of
 * PrepareEventArgs and ValueEventArgs, both in those classes' known-type lists and in the shared
 * protobuf type model.
 */
namespace PRIRORA.ConsoleIO
{
    using PRIRORA.IONet.Parameters;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkUtils.Platform;
    using PRIRORA.UtilsLib;


    public static class ConsoleIONetworkTypesUtil
    {
        public static void RegisterAssignerEventArgsForIONetTypes()
        {
            // DomainName related types
            PrepareEventArgs.AddKnownTypes(new[] { typeof(EnumPrepareEventArgs<Families>) });
            ValueEventArgs.AddKnownTypes(new[] { typeof(DomainNamesValueEventArgs), typeof(EnumValueEventArgs<Families>) });

            // Each AddKnownTypes entry above is paired with one AddExtraSubType call on the same
            // base type.
            Singleton<ProtoBufTypeModelUtils>.Instance.AddExtraSubType(typeof(PrepareEventArgs), typeof(EnumPrepareEventArgs<Families>));
            Singleton<ProtoBufTypeModelUtils>.Instance.AddExtraSubType(typeof(ValueEventArgs), typeof(DomainNamesValueEventArgs));
            Singleton<ProtoBufTypeModelUtils>.Instance.AddExtraSubType(typeof(ValueEventArgs), typeof(EnumValueEventArgs<Families>));
        }
    }
}
