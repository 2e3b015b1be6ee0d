/*
 * Steers data-contract deserialization of four named types, MasterFaderPathMemento, LayerMetadata,
 * BankMetadata and SwapMetaData, to fixed CLR types, accepting each name under either the
 * NetworkTypes or the GraphicsAssignerLib contract namespace. Every other name, and all
 * type-to-name resolution during serialization, is handed to the known-type resolver supplied by
 * the serializer.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml;
using PRIRORA.Severity;

namespace Project
{
    internal class NetworkTypesDataContractResolver : DataContractResolver
    {
        private static readonly SeverityTraceSource Log = new SeverityTraceSource("DataResolver", SourceLevels.Warning);

        /// <summary>
        /// Names and namespaces are compared with exact, case-sensitive equality, so SwapMetaData
        /// must keep its capital D while LayerMetadata and BankMetadata use a lower-case d. Because
        /// &amp;&amp; binds tighter than ||, each condition reads as the same name under one
        /// namespace or the other.
        /// </summary>
        public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
        {
            if (typeName == "MasterFaderPathMemento" && typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.NetworkTypes" ||
                typeName == "MasterFaderPathMemento" && typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib")
            {
                Log.TraceEvent(TraceEventType.Information, 0, "resolving typeName {0} typeNamespace {1}...", typeName, typeNamespace);
                // MasterFaderPathMemento, from either namespace, resolves to the
                // GraphicsAssignerLib type in the GraphicsAssigner assembly. Type.GetType returns
                // null rather than throwing if that assembly or type cannot be loaded.
                return Type.GetType("PRIRORA.GraphicsAssignerLib.MasterFaderPathMemento, GraphicsAssigner, Version=0.5.0.0, Culture=neutral, PublicKeyToken=null");
            }

            // Second one for LayerMetaData
            if (typeName == "LayerMetadata" && typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.NetworkTypes" ||
                typeName == "LayerMetadata" && typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib")
            {
                Log.TraceEvent(TraceEventType.Information, 0, "resolving typeName {0} typeNamespace {1}...", typeName, typeNamespace);
                // The three metadata types resolve to the NetworkTypes assembly, whichever of the
                // two namespaces they arrived under.
                return Type.GetType("PRIRORA.NetworkTypes.LayerMetadata, NetworkTypes, Version=0.5.0.0, Culture=neutral, PublicKeyToken=null");
            }

            //Third one for BankMetaData
            if (typeName == "BankMetadata" && typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.NetworkTypes" ||
                typeName == "BankMetadata" && typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib")
            {
                Log.TraceEvent(TraceEventType.Information, 0, "resolving typeName {0} typeNamespace {1}...", typeName, typeNamespace);
                return Type.GetType("PRIRORA.NetworkTypes.BankMetadata, NetworkTypes, Version=0.5.0.0, Culture=neutral, PublicKeyToken=null");
            }

            // Fourth one for SwapMetaData
            if (typeName == "SwapMetaData" && typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.NetworkTypes" ||
                typeName == "SwapMetaData" && typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib")
            {
                Log.TraceEvent(TraceEventType.Information, 0, "resolving typeName {0} typeNamespace {1}...", typeName, typeNamespace);
                return Type.GetType("PRIRORA.NetworkTypes.SwapMetaData, NetworkTypes, Version=0.5.0.0, Culture=neutral, PublicKeyToken=null");
            }

            // Anything else is just left to the standard processing.
            return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
        }

        public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver,
            out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
        {
            // Serialization names every type exactly as the known-type resolver does; only reading
            // is redirected.
            return knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace);
        }
    }
}
