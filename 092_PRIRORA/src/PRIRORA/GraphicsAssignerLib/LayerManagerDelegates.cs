using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Interface describing an object that has getRegular() and getRegular() methods
    /// </summary>
    public interface IAssignerLayer
    {
        /// <summary>
        /// Gets the regular and regularity for a given function ID
        /// </summary>
        /// <param name="index">index of function</param>
        /// <param name="regular">output variable</param>
        /// <param name="regularity">output variable</param>
        /// <returns>true if index is valid, false otherwise (function out of range or not in layer)</returns>
        bool GetRegular(int index, out int regular, out AssignerRegularity regularity);

        /// <summary>
        /// Gets the regular and regularity for a given function ID
        /// </summary>
        /// <param name="index">index into layer collection</param>
        /// <param name="regular">output variable</param>
        /// <param name="regularity">output variable</param>
        /// <param name="elementFlag">flags set on the element</param>
        /// <returns>true if index is valid, false otherwise (function out of range or not in layer)</returns>
        bool GetElementAt
        (
            int index,
            out int regular,
            out AssignerRegularity regularity,
            out Layers.LayerElementFlagEnum elementFlag
        );

        /// <summary>
        /// Gets the count of linked buses (AudioBus count or RuleRow Count)
        /// </summary>
        /// <returns>Count of buses</returns>
        int GetNumberOfRegulars();

        /// <summary>
        /// Gets the last (in bus order) route (index, regular) pair in the router
        /// </summary>
        /// <param name="regular">output variable</param>
        /// <param name="regularity">output variable</param>
        /// <returns>true if last pair found, false otherwise (router has no busses)</returns>
        bool GetLastRegular(out int regular, out AssignerRegularity regularity);

        /// <summary>
        /// returns the index of regular,regularity pair
        /// </summary>
        /// <param name="index">index of pair</param>
        /// <param name="regular">regular of pair</param>
        /// <param name="regularity">regularity of pair</param>
        /// <returns>index of pair. -1 if not found in layer</returns>
        int IndexOfRegular(int index, int regular, AssignerRegularity regularity);

        /// <summary>
        /// returns the number of functions in the layer
        /// </summary>
        /// <returns>size of layer</returns>
        int GetNumberOfFunctionIndexes();

        // Triggered when a new layer is created
        event LayerChangeDelegate OnLayerChanged;

        // Triggered when all paging tiles need reset
        event ResetStartIndexDelegate OnResetStartIndex;

        // Triggered when menu index start changes
        event SetStartIndexDelegate OnSetStartIndex;
    }

    // Interface for functions that take part in paging groups
    public interface IPagingFunction
    {
        /// <summary>
        /// Adds "this" to a group
        /// </summary>
        /// <param name="group">BusPageFunctionGroup to add "this" to</param>
        void RegisterGroup(BusPageFunctionGroup group);

        /// <summary>
        /// A unique identifying string (usually Router ID plus a suffix).
        /// </summary>
        /// <returns>A unique string identifying this type of paging function.</returns>
        string IdString();
    }

    #region Delegates

    /// <summary>
    /// Passed from GetRoute() method. Creates a FunctionID for input/output regular. 
    /// </summary>
    /// <param name="regularIn">input regular</param>
    /// <param name="regularOut">output regular</param>
    /// <returns>network function ID for function or null if fails</returns>
    public delegate NetworkFunctionId CrossPointFunction(int regularIn, int regularOut);

    /// <summary>
    /// Event function associated with functions when BankChanged is triggered
    /// </summary>
    /// <param name="bankStartIndex">the start index for regular operations.</param>
    public delegate void BankChangeDelegate(int bankStartIndex);

    /// <summary>
    /// Function for handling when effect group is changed
    /// </summary>
    /// <param name="content">the content of the effect group</param>
    /// <param name="slave">the effect to modify.</param>
    public delegate void EffectGroupContentChangedDelegate
    (
        EffectsRackSlotContentValueEventArgs content, int slave
    );

    /// <summary>
    /// Delegate event for layer changed
    /// </summary>
    /// <param name="index1">start index of change</param>
    /// <param name="index2">end index of change</param>
    public delegate void LayerChangeDelegate(int index1, int index2);

    /// <summary>
    /// Delegate event for reset start index
    /// </summary>
    public delegate void ResetStartIndexDelegate();

    /// <summary>
    /// Delegate event for menu start index
    /// </summary>
    /// <param name="index">start index</param>
    /// <param name="pageSize">size of the page</param>
    public delegate void SetStartIndexDelegate(int index, int pageSize);

    /// <summary>
    /// When a Selection Button is Selected, or Unselected
    /// </summary>
    /// <param name="function">the selection function selected/unselected</param>
    /// <param name="selected">true if selected, false otherwise</param>
    public delegate void OnSelectDelegate(SelectionFunction function, bool selected);
    #endregion

    #region Layer Enums

    /// <summary>
    /// All the different flags values for each type of layer.  Combined using logical OR,
    /// these flags define the layer manager's behaiours.
    /// </summary>
    [Flags]
    public enum LayerManagerFlags
    {
        /// <summary>
        /// Create a layer which maps output formats to formatted layers...
        /// </summary>
        CreateFormattedLayers = (1 << 0),

        /// <summary>
        /// Create an overview layer
        /// </summary>
        CreateOverviewLayer = (1 << 1),

        /// <summary>
        /// Create an overview layer without padding between the items
        /// </summary>
        CreateOverviewLayerNoPadding = (1 << 2),

        /// <summary>
        /// Create layers for tile based layer formatting
        /// </summary>
        CreateTileLayers = (1 << 3),

        /// <summary>
        /// Create layers for rows menu tile groups (Index 1 is layer 0, and index 2 is Layer 1, all
        /// other layers are 2+)
        /// </summary>
        CreateLayerSelectionBlocks = (1 << 4),

        /// <summary>
        /// Create layers for tile based layer formatting
        /// </summary>
        CreateTileLayersControl = (1 << 5),

        /// <summary>
        /// Create layers for group assignment
        /// </summary>
        CreateMatrixLayers = (1 << 6),

        /// <summary>
        /// Create Input layer
        /// </summary>
        CreateInputLayer = (1 << 7),

        /// <summary>
        /// Create all output layers
        /// </summary>
        CreateOutputLayers = (1 << 8),

        /// <summary>
        /// Create layer metadata function
        /// </summary>
        CreateLayerMetadataFunction = (1 << 9),

        /// <summary>
        /// Create layers with all buses available for output (used by source router so that regular[] is always
        /// valid for the library's bus count).
        /// </summary>
        CreateFormattedLayerForChannels = (1 << 10),

        /// <summary>
        /// The front panel's (025) layer manager options: hide effects on the active control, use the history
        /// provider, the extended USI, soft keys filtering, display the application and the app launch program channel.
        /// </summary>
        HideEffectsOnActiveControl = (1 << 11),
        UseHistoryProvider = (1 << 12),
        HasExtendedUSI = (1 << 13),
        HasSoftKeysFiltering = (1 << 14),
        DisplayApplication = (1 << 15),
        HasAppLaunchProgramChannel = (1 << 16)
    }
    #endregion

    #region Enums for Layer Flags
    /// <summary>
    /// Represents special flags that can be set per layer element.
    /// </summary>
    namespace Layers
    {
        /// <summary>
        /// Describes a single member of a layer (used by the source layer to machine bus patching components).
        /// </summary>
        [Flags]
        public enum LayerElementFlagEnum
        {
            /// <summary>
            /// No special state
            /// </summary>
            None = 0,

            /// <summary>
            /// Element is a spilled out keyer
            /// </summary>
            Spilled = (1 << 0),

            /// <summary>
            /// Element is locked
            /// </summary>
            Locked = (1 << 1),
        }
    }
    #endregion
}
