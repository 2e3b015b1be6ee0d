/*
 * Holds one PatchDataSerializer per file version, filled in the static constructor with only
 * PatchFileOptions.CurrentVersion. GetSerializer returns null for any other version. Version
 * equality compares all four parts, so new Version(1, 0), whose build and revision are -1, differs
 * from 1.0.0.0.
 */
using PRIRORA.PatchRouting;
using System;
using System.Collections.Generic;

namespace PatchRouting
{
    internal static class PatchDataSerializerRegistry
    {
        private static readonly Dictionary<System.Version, PatchDataSerializer> serializers;

        static PatchDataSerializerRegistry()
        {
            serializers = new Dictionary<System.Version, PatchDataSerializer>();
            serializers.Add(
                PatchFileOptions.CurrentVersion,
                new PatchDataSerializer());
        }

        internal static PatchDataSerializer GetSerializer(
            System.Version version)
            => serializers.TryGetValue(
                version, out var serializer)
                ? serializer
                : null;
    }
}
