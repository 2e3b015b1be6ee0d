/*
 * Defines the node payloads that are passed between the group debug service and its callback
 * client. Each payload derives from GroupTreeNodeData, which carries an integer Guid and orders
 * nodes by a name that each subclass supplies. The simple classes describe one node by name or id.
 * GtNodeChildData holds a node's children as base-typed items, and GtNodeDetailedData wraps
 * another payload together with the root it came from. The detailed function classes capture
 * values from the assigner when they are constructed, so each instance is a snapshot taken at that
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// The serializer only sees the declared type GroupTreeNodeData in contracts and in Children,
    /// so every concrete subclass has to be listed here before it can be read back on the other
    /// side; a new subclass must be added to this list.
    /// </summary>
    [DataContract]
    [KnownType(typeof(GtRootNodeData))]
    [KnownType(typeof(GtNodeChildData))]
    [KnownType(typeof(GtNodeDetailedData))]
    [KnownType(typeof(GtFuncGroupsSimpleNodeData))]
    [KnownType(typeof(GtFuncGroupSimpleNodeData))]
    [KnownType(typeof(GtFuncGroupDetailedNodeData))]
    [KnownType(typeof(GtFuncSimpleNodeData))]
    [KnownType(typeof(GtFuncDetailedNodeData))]
    [KnownType(typeof(GtContGroupsSimpleNodeData))]
    [KnownType(typeof(GtContSimpleNodeData))]
    [KnownType(typeof(GtContGroupSimpleNodeData))]
    public class GroupTreeNodeData : IComparable<GroupTreeNodeData>
    {
        public GroupTreeNodeData(Int32 guid)
        {
            Guid = guid;
        }

        /// <summary>
        /// The private setter still lets the data contract serializer assign the value when it
        /// reads a payload back.
        /// </summary>
        [DataMember]
        public Int32 Guid { get; private set; }

        /// <summary>
        /// Orders nodes by name, ignoring case, with invariant culture. For example "beta" sorts
        /// before "Gamma". Classes that keep the base GetName all return an empty string, so they
        /// compare equal to each other and sort before any named node. A null other throws when its
        /// name is read.
        /// </summary>
        public Int32 CompareTo(GroupTreeNodeData other)
        {
            String thisName = GetName();
            String otherName = other.GetName();

            return String.Compare(thisName, otherName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// GetType() prints the full type name, so a root node reads as
        /// "PRIRORA.AssignerGroups.GtRootNodeData: Guid=5, RootNodeType=Function".
        /// </summary>
        public override String ToString()
        {
            return $"{GetType()}: Guid={Guid}";
        }

        /// <summary>
        /// Only CompareTo uses this. Subclasses without a display name keep the empty default.
        /// </summary>
        protected virtual String GetName()
        {
            return String.Empty;
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtRootNodeData : GroupTreeNodeData
    {
        public GtRootNodeData(Int32 guid, RootNodeType rootNodeType) : base(guid)
        {
            RootNodeType = rootNodeType;
        }

        [DataMember]
        public RootNodeType RootNodeType { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, RootNodeType={RootNodeType}";
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtNodeChildData : GroupTreeNodeData
    {
        /// <summary>
        /// ToList copies the sequence, so later changes to the caller's collection do not reach the
        /// payload. A null children argument throws.
        /// </summary>
        public GtNodeChildData(Int32 guid, IEnumerable<GroupTreeNodeData> children) : base(guid)
        {
            Children = children.ToList();
        }

        /// <summary>
        /// Items are typed as the base class, so each child can be any of the known subclasses.
        /// </summary>
        [DataMember]
        public List<GroupTreeNodeData> Children { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, Num Children={Children.Count}";
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtNodeDetailedData : GroupTreeNodeData
    {
        /// <summary>
        /// The Guid is copied from the wrapped payload, so the wrapper and its content share one
        /// id. A null payload throws before the body runs.
        /// </summary>
        public GtNodeDetailedData(RootNodeType rootNodeType, GroupTreeNodeData groupTreeNodeData) : base(groupTreeNodeData.Guid)
        {
            RootNodeType = rootNodeType;
            DetailedData = groupTreeNodeData;
        }

        [DataMember]
        public RootNodeType RootNodeType { get; private set; }

        /// <summary>
        /// Holds the full payload for the node, such as a GtFuncDetailedNodeData, typed as the base
        /// class.
        /// </summary>
        [DataMember]
        public GroupTreeNodeData DetailedData { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, RootNodeType={RootNodeType}";
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtFuncGroupsSimpleNodeData : GroupTreeNodeData
    {
        /// <summary>
        /// The three sets are stored by reference rather than copied, so the caller must not change
        /// them after handing them over.
        /// </summary>
        public GtFuncGroupsSimpleNodeData(Int32 guid,
                                          String name,
                                          HashSet<AssignerRegularity> regularities,
                                          HashSet<Int32> regulars,
                                          HashSet<Int32> indices) : base(guid)
        {
            Name = name;

            Regularities = regularities;
            Regulars = regulars;
            Indices = indices;
        }

        [DataMember]
        public String Name { get; private set; }

        [DataMember]
        public HashSet<AssignerRegularity> Regularities { get; private set; }

        [DataMember]
        public HashSet<Int32> Regulars { get; private set; }

        [DataMember]
        public HashSet<Int32> Indices { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, Name={Name}";
        }

        protected override String GetName()
        {
            return Name;
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtFuncGroupSimpleNodeData : GroupTreeNodeData
    {
        public GtFuncGroupSimpleNodeData(Int32 guid, FunctionGroupId functionGroupId) : base(guid)
        {
            FunctionGroupId = functionGroupId;
        }

        [DataMember]
        public FunctionGroupId FunctionGroupId { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, Name={FunctionGroupId.Name}";
        }

        protected override String GetName()
        {
            return FunctionGroupId.Name;
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtFuncGroupDetailedNodeData : GroupTreeNodeData
    {
        /// <summary>
        /// Reads the function group once when constructed, so swap points and control groups
        /// reflect that moment. Later changes to the group are not seen.
        /// </summary>
        public GtFuncGroupDetailedNodeData(Int32 guid, FunctionGroup functionGroup, String swapPointKey) : base(guid)
        {
            FunctionGroupId = functionGroup.Id;

            SwapPointKey = swapPointKey;

            SwapPoints = functionGroup.GetSwapPoints();

            // Only the ids of the control groups are kept, which keeps the payload small and
            // serializable.
            ControlGroups = functionGroup.GetControlGroups().Select(controlGroup => controlGroup.Id).ToList();
        }

        [DataMember]
        public FunctionGroupId FunctionGroupId { get; private set; }

        [DataMember]
        public String SwapPointKey { get; private set; }

        [DataMember]
        public Dictionary<String, Int32> SwapPoints { get; private set; }

        [DataMember]
        public List<ControlGroupId> ControlGroups { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, Name={FunctionGroupId.Name}";
        }

        protected override String GetName()
        {
            return FunctionGroupId.Name;
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtFuncSimpleNodeData : GroupTreeNodeData
    {
        public GtFuncSimpleNodeData(Int32 guid, NetworkFunctionId networkFunctionId) : base(guid)
        {
            NetworkFunctionId = networkFunctionId;
        }

        [DataMember]
        public NetworkFunctionId NetworkFunctionId { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, Name={NetworkFunctionId.Name}";
        }

        protected override String GetName()
        {
            return NetworkFunctionId.Name;
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtFuncDetailedNodeData : GroupTreeNodeData
    {
        public GtFuncDetailedNodeData(Int32 guid, NetworkFunctionId networkFunctionId) : base(guid)
        {
            NetworkFunctionId = networkFunctionId;

            // Looks up the function in the local assigner by its four id parts. A null result
            // means no matching function was found locally.
            AssignableFunction assignableFunction = ((IAssignerInternals)AssignerLib.Assigner.TheAssigner).FindFunctionLocally(networkFunctionId.Name,
                                                                                                                   networkFunctionId.Regularity,
                                                                                                                   networkFunctionId.Regular,
                                                                                                                   networkFunctionId.Index);

            if (assignableFunction != null)
            {
                // An empty or null control string is shown as "None", so the client never receives
                // an empty field.
                AssignedControls = assignableFunction.GetAssignedControlsString();

                if (String.IsNullOrEmpty(AssignedControls))
                {
                    AssignedControls = "None";
                }

                // A function that has never displayed a value reports "None" instead of a null
                // string.
                if (assignableFunction.LastDisplayedValue != null)
                {
                    LastDisplayedValue = assignableFunction.LastDisplayedValue.ToDisplayString();
                }
                else
                {
                    LastDisplayedValue = "None";
                }
            }
            else
            {
                // When the lookup fails, both fields say so explicitly, which lets the client tell
                // a missing function apart from one with no controls.
                AssignedControls = "Data Not Available";
                LastDisplayedValue = "Data Not Available";
            }
        }

        [DataMember]
        public NetworkFunctionId NetworkFunctionId { get; private set; }

        [DataMember]
        public String AssignedControls { get; private set; }

        [DataMember]
        public String LastDisplayedValue { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, Name={NetworkFunctionId.Name}";
        }

        protected override String GetName()
        {
            return NetworkFunctionId.Name;
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtContGroupsSimpleNodeData : GroupTreeNodeData
    {
        /// <summary>
        /// Has the same shape as GtFuncGroupsSimpleNodeData, but is used for the control tree. The
        /// sets are likewise kept by reference.
        /// </summary>
        public GtContGroupsSimpleNodeData(Int32 guid,
                                          String name,
                                          HashSet<AssignerRegularity> regularities,
                                          HashSet<Int32> regulars,
                                          HashSet<Int32> indices) : base(guid)
        {
            Name = name;

            Regularities = regularities;
            Regulars = regulars;
            Indices = indices;
        }

        [DataMember]
        public String Name { get; private set; }

        [DataMember]
        public HashSet<AssignerRegularity> Regularities { get; private set; }

        [DataMember]
        public HashSet<Int32> Regulars { get; private set; }

        [DataMember]
        public HashSet<Int32> Indices { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, Name={Name}";
        }

        protected override String GetName()
        {
            return Name;
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtContGroupSimpleNodeData : GroupTreeNodeData
    {
        public GtContGroupSimpleNodeData(Int32 guid, ControlGroupId controlGroupId) : base(guid)
        {
            ControlGroupId = controlGroupId;
        }

        [DataMember]
        public ControlGroupId ControlGroupId { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, Name={ControlGroupId.Name}";
        }

        protected override String GetName()
        {
            return ControlGroupId.Name;
        }
    }

    // ##################################################################################################

    [DataContract]
    public class GtContSimpleNodeData : GroupTreeNodeData
    {
        /// <summary>
        /// Copies each part of the control id into its own member instead of keeping the id object,
        /// so the payload carries plain values. Name is what CompareTo sorts on.
        /// </summary>
        public GtContSimpleNodeData(Int32 guid, NetworkControlId networkControlId) : base(guid)
        {
            Name = networkControlId.Name;

            Regularity = networkControlId.Regularity;
            Regular = networkControlId.Regular;
            Index = networkControlId.Index;

            Location = networkControlId.Location;
        }

        [DataMember]
        public String Name { get; private set; }

        [DataMember]
        public AssignerRegularity Regularity { get; private set; }

        [DataMember]
        public Int32 Regular { get; private set; }

        [DataMember]
        public Int32 Index { get; private set; }

        [DataMember]
        public AssignerControlLocation Location { get; private set; }

        public override String ToString()
        {
            return $"{base.ToString()}, Name={Name}";
        }

        protected override String GetName()
        {
            return Name;
        }
    }
}
