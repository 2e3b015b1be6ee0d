namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>Settings that hold the settings of each AES input pair of a device (196 InternalIOViewModel).</summary>
    public interface IHasAesInputPairSettings
    {
        AesInputPairSettings[] AesInputs { get; }
    }

    /// <summary>Settings that hold the settings of each AES output pair of a device (196 InternalIOViewModel).</summary>
    public interface IHasAesOutputPairSettings
    {
        AesOutputPairSettings[] AesOutputs { get; }
    }
}
