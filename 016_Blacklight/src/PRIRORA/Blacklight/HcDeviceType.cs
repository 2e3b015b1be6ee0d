namespace PRIRORA.Blacklight
{
    /// <summary>
    ///     Defines known HdoutConverter Device Types
    /// </summary>
    public enum HcDeviceType
    {
        /// <summary>
        ///     Device type is none/unknown
        /// </summary>
        None,

        /// <summary>
        ///     Device type is HCDPRXE
        /// </summary>
        DanteHcBridge,

        /// <summary>
        ///     Device type is HCDPTXE
        /// </summary>
        DanteHcBridgeSrc,

        /// <summary>
        ///     Device type is BLHCRXE
        /// </summary>
        BlacklightBridge,

        /// <summary>
        ///     Device type is BLHCTXE
        /// </summary>
        BlacklightBridgeSrc,

        /// <summary>
        ///     Device type is XLHC
        /// </summary>
        XLightBridge,
        Cedar,
        Altertwist,
        Smartfader,
        Cloneshift,
        Brooklyn,
        UnknownHc,
        NoHostController,
        EmberPlus,
        Aes67,
        Dante,
    }
}
