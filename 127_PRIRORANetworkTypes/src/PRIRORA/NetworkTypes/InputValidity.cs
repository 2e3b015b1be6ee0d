namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum InputValidity
    {
        InputValidUnknown,
        InputValid,
        InputInvalid,
        // Takes no input, but is not shown greyed out.
        NotGreyed,
        // Neither valid nor invalid yet: set on purpose (PassOnPrepareData), unlike the uncollated Unknown.
        Undetermined,
        Simple,
        TwoPress,
        InvalidStateful,
        InvalidStateless,
        PositiveButton,
        TextOnly,
        Analogue,
        // A file browser that only asks to confirm a delete (130).
        ConfirmDeleteOnly,
        // No input validity applies (a label whose labelled function is not known yet, a display only function).
        NotApplicable,
        // Other names the callers give the same three states.
        // The connectivity functions (038).
        Switch,
        ConnectWithOneInput,
        // The KVM card (109): the firmware update function takes an input when one comes; the
        // screen position functions need none.
        InputOptional,
        NotRequired,
        // The sync card (168): its firmware version display takes a number, its update function a trigger.
        Integer,
        Trigger,
        Enable = InputValid,
        Disable = InputInvalid,
        Unknown = InputValidUnknown,
        Indifferent = InputValidUnknown,
        DontCare = InputValidUnknown,
        Valid = InputValid,
        Enabled = InputValid,
        Accept = InputValid,
        On = InputValid,
        Defined = InputValid,
        App = InputValid,
        DisplayAndApp = InputValid,
        When_valid = InputValid,
        Valid_SystemFunctionDependent = InputValid,
        ValueCompulsory = InputValid,
        Invalid = InputInvalid,
        Disabled = InputInvalid,
        NoInput = InputInvalid,
        Both = InputValid,
        // Takes a switch's presses (the toggle switch, 007).
        InstantsOnly = InputValid,
        CompleteAndValid = InputValid,
        CompleteButInvalid = InputInvalid,
        Empty = InputValidUnknown,
        LocalDimension = InputValid,
        NoFunction = InputInvalid,
        AlwaysValid = InputValid,
        CompleteInput = InputValid,
        InvalidInput = InputInvalid,
        Everything = InputValid,
        Secure = InputValid,
        ReadOnlyInput = InputInvalid,
        // A function whose device is missing (101's device functions).
        NoHardware = InputInvalid,
        // Valid input as the tiles (162) name it: the LED handlers' local control, the test functions' switch input and their input while testing.
        LocalControl = InputValid,
        SwitchEventInput = InputValid,
        Validating = InputValid,
        // Not valid, as the application view controller's display list function (003) names it.
        NotValid = InputInvalid,
        // The KVM card proxy (110): its KVM command function takes no input, its connection function
        // and GPI driver need it, and its GPO driver's function may be written.
        Forbidden = InputInvalid,
        Required = InputValid,
        ANY = InputValid,
        WRITEABLE_FUNCTION = InputValid,
        // Named by the graphics assigner (092).
        AlwaysInvalid = InputInvalid,
        AnySwitch = InputValid,
        Control = InputValid,
        Fixed = InputValid,
        InputOff = InputInvalid,
        InputOn = InputValid,
        Int = InputValid,
        InvalidAlwaysWrite = InputValid,
        InvalidInputSignal = InputInvalid,
        NoValidation = InputValid,
        None = InputValid,
        NotUsed = InputInvalid,
        Number = InputValid,
        OnOff = InputValid,
        Optional = InputOptional,
        Real = InputValid,
        Speed = InputValid,
        String = InputValid,
        WRITE_VALID = InputValid,
        // The kinds of input the keyboard and mouse emulation functions (161) take: a soft key's push, a mouse scroll.
        Pot = InputValid,
        Scroll = InputValid,
        // The DAW control functions (060): input taken only from functions that send to the DAW,
        // and any input for the switch notification senders.
        Permitted = InputValid,
        NotPermitted = InputInvalid,
        AnyValue = InputValid,
        // The USB tiles (192): a latch that needs its input, and a valid input as the strip menu
        // wrapper names it.
        InputRequired = Required,
        Ok = InputValid,
        // The Dante device functions (179): input while the device is there (and online), none while
        // it is missing; a text function that takes input; a function whose input is supported.
        InputOutputAvailable = InputValid,
        NoInputOutputPresent = NoHardware,
        AcceptingInput = InputValid,
        InputValiditySupported = InputValid,
        // The audio engine's (013) functions; numbered clear of the aliases above.
        AlwaysUsedAsInput = 5000,
        Button,
        NONE,
        Never,
        RequireLiveModel,
        RequireMomentaryAction,
        Store,
        ValueOnly,
        dsp,
        // The MADI port's SetDevice function (030) takes input from any channel.
        AnyChannel = InputValid,
        // 196's IO and query view models (numbered clear of the values above).
        Alphanumeric = 6000,
        Local = 6001,
        ValidationRequest = 6002,
        WillBeAcquired = 6003,
        // The console routing's remote client functions (040): input taken only from the assigner manager, and a
        // function that takes pulses only.
        AssignerManager,
        Pulse,
        // A bool input (017's global redundancy switch).
        BoolValue = InputValid,
        // The Dante HC bridge's functions (045): its device name and VTL count entries take their input.
        ViaRegularity = InputValid,
        RegularAndGlobalScope = InputValid,
        // The matrix mixer's make-input-visible switch (065).
        Open = 6500,

        // Named by the front panel's functions (088). Numbered clear of the values above.
        IgnoreUser = 8800,
        Momentary = 8801,
        Relative = 8802,
    }
}
