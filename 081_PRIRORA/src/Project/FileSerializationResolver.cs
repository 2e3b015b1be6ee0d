/*
 * Resolves data contract type names while a DataContractSerializer reads saved data. Four contract
 * names (MasterFaderPathMemento, LayerMetadata, BankMetadata and SwapMetaData) are each accepted
 * under either the NetworkTypes or the GraphicsAssignerLib contract namespace and mapped to one
 * fixed CLR type. Any other name is passed to the known-type resolver. Writing goes entirely
 * through the known-type resolver, so the remapping applies only when reading.
 */
using PRIRORA.Severity;
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml;

namespace Project
{
    internal class FileSerializationResolver : DataContractResolver
    {
        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("DataResolver", SourceLevels.Warning);
        public override Type ResolveName(string typeName, string typeNamespace, Type declaredType,
            DataContractResolver knownTypeResolver)
        {
            // Because && binds tighter than ||, each test reads as "this name in the first
            // namespace, or this name in the second". So either namespace is redirected to the
            // same target type.
            if (typeName == "MasterFaderPathMemento" &&
                typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.NetworkTypes" ||
                typeName == "MasterFaderPathMemento" &&
                typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib")
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "resolving typeName {0} typeNamespace {1}...", typeName, typeNamespace);
                // MasterFaderPathMemento goes to the GraphicsAssignerLib type, unlike the other
                // three names, which go to NetworkTypes types. Type.GetType without throwOnError
                // returns null if the named assembly or type cannot be loaded.
                return Type.GetType("PRIRORA.GraphicsAssignerLib.MasterFaderPathMemento, GraphicsAssigner, Version=0.5.0.0, Culture=neutral, PublicKeyToken=null");
            }
            if (typeName == "LayerMetadata" &&
                typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.NetworkTypes" ||
                typeName == "LayerMetadata" &&
                typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib")
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "resolving typeName {0} typeNamespace {1}...", typeName, typeNamespace);
                return Type.GetType("PRIRORA.NetworkTypes.LayerMetadata, NetworkTypes, Version=0.5.0.0, Culture=neutral, PublicKeyToken=null");
            }
            if (typeName == "BankMetadata" &&
                typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.NetworkTypes" ||
                typeName == "BankMetadata" &&
                typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib")
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "resolving typeName {0} typeNamespace {1}...", typeName, typeNamespace);
                return Type.GetType("PRIRORA.NetworkTypes.BankMetadata, NetworkTypes, Version=0.5.0.0, Culture=neutral, PublicKeyToken=null");
            }
            if (typeName == "SwapMetaData" &&
                typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.NetworkTypes" ||
                typeName == "SwapMetaData" &&
                typeNamespace == "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib")
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "resolving typeName {0} typeNamespace {1}...", typeName, typeNamespace);
                return Type.GetType("PRIRORA.NetworkTypes.SwapMetaData, NetworkTypes, Version=0.5.0.0, Culture=neutral, PublicKeyToken=null");
            }
            // Names not matched above, such as the same name in a third namespace, get the
            // serializer's normal known-type resolution.
            return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
        }

        public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver,
            out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
        {
            // Serializing uses the default name and namespace for every type, so a written file
            // carries whatever contract namespace the type really has.
            return knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace);
        }
    }
}
