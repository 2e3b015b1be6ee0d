/*
 * Holds one shared set of codecs, built on first use of PublishQueue, and finds a codec either by
 * CLR type or by ParameterId. The constructor fills the type map from a fixed list of codec
 * instances, then builds the id map by matching each ParameterId entry's TypeAttribute type
 * against the type map. That order matters because LoadCodecs reads _codecsByType through
 * CopyActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal sealed class CommandContextPluginEventArgs
    {
        /// <summary>
        /// Lazy builds the instance only once, even when several threads read PublishQueue at the
        /// same time.
        /// </summary>
        private static readonly Lazy<CommandContextPluginEventArgs> s_instance = new Lazy<CommandContextPluginEventArgs>(() => new CommandContextPluginEventArgs());

        private readonly Dictionary<Type, TypeCodec> _codecsByType;
        private readonly Dictionary<ParameterId, TypeCodec> _codecsById;

        private CommandContextPluginEventArgs()
        {
            var codecs = new TypeCodec[]
            {
                new DriveDesignerPluginEventArgs(),
                new ComponentTokenPluginEventArgs(),
                new ByteArrayTypeCodec(),
                new ColourTypeCodec(),
                new FloatTypeCodec(),
                new IntTypeCodec(),
                new ProcessManagerPluginEventArgs(),
                new UInt32TypeCodec(),
                new VoidTypeCodec()
            };
            // ToDictionary throws if two codecs report the same EncodedType, and EncodedType
            // throws for a codec that has neither the attribute nor an override.
            _codecsByType = codecs.ToDictionary(codec => codec.EncodedType, codec => codec);
            _codecsById = LoadCodecs();
        }

        public static CommandContextPluginEventArgs PublishQueue
        {
            get { return s_instance.Value; }
        }

        private Dictionary<ParameterId, TypeCodec> LoadCodecs()
        {
            // Enum entries without a TypeAttribute, or whose type has no registered codec, are
            // dropped, so lookups for those ids return null.
            return AttributeHelpers.GetFromEnumEntries<ParameterId, TypeAttribute>()
                .Where(kv => kv.Value != null)
                .Select(CreateEntry)
                .Where(node => node.wordStream != null)
                .ToDictionary(node => node.id, node => node.wordStream);
        }

        /// <summary>
        /// Returns null rather than throwing when no codec is registered for the type.
        /// </summary>
        public TypeCodec CopyActivity(Type type)
        {
            if (!_codecsByType.TryGetValue(type, out var codec))
            {
                return null;
            }
            return codec;
        }

        public TypeCodec CopyActivity(ParameterId id)
        {
            if (!_codecsById.TryGetValue(id, out var codec))
            {
                return null;
            }
            return codec;
        }

        private NetworkResolverPluginEventArgs<ParameterId, TypeCodec> CreateEntry(KeyValuePair<ParameterId, TypeAttribute> kv)
        {
            return new NetworkResolverPluginEventArgs<ParameterId, TypeCodec>(kv.Key, CopyActivity(kv.Value.Type));
        }

    }
}
