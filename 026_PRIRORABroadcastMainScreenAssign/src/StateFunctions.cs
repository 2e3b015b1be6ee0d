namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// The names of the selection state functions that the combined selection switches (SelectionFunctionCombining) AND
    /// together: the bus select function of a bus, the section selections of the path bay (built by GroupSharedFunctions)
    /// and the function panel page and sub-section selections (built by FunctionPanelGroupSharedFunctions). Each is the
    /// function's name.
    /// </summary>
    public static class StateFunctions
    {
        public const string BusSelect = "BusSelect";
        public const string SelectDynamics = "SelectDynamics";
        public const string SelectEQ = "SelectEQ";
        public const string SelectFader = "SelectFader";
        public const string SelectFunctionPanelBottomTopLfeSubSection = "SelectFunctionPanelBottomTopLfeSubSection";
        public const string SelectFunctionPanelDynamics = "SelectFunctionPanelDynamics";
        public const string SelectFunctionPanelEQFiltersSubSection = "SelectFunctionPanelEQFiltersSubSection";
        public const string SelectFunctionPanelFrontRearDivSubSection = "SelectFunctionPanelFrontRearDivSubSection";
        public const string SelectFunctionPanelLeftRightDivSubSection = "SelectFunctionPanelLeftRightDivSubSection";
        public const string SelectFunctionPanelPannerBottomTopPage = "SelectFunctionPanelPannerBottomTopPage";
        public const string SelectFunctionPanelPannerDepthPage = "SelectFunctionPanelPannerDepthPage";
        public const string SelectFunctionPanelPannerDivergencePage = "SelectFunctionPanelPannerDivergencePage";
        public const string SelectFunctionPanelPannerFrontRearDivergencePage = "SelectFunctionPanelPannerFrontRearDivergencePage";
        public const string SelectFunctionPanelPannerFrontRearPage = "SelectFunctionPanelPannerFrontRearPage";
        public const string SelectFunctionPanelPannerHeightPage = "SelectFunctionPanelPannerHeightPage";
        public const string SelectFunctionPanelPannerLeftRightPage = "SelectFunctionPanelPannerLeftRightPage";
        public const string SelectFunctionPanelPannerLfePage = "SelectFunctionPanelPannerLfePage";
        public const string SelectFunctionPanelPannerThetaAnglePage = "SelectFunctionPanelPannerThetaAnglePage";
        public const string SelectFunctionPanelPannerThetaSpreadPage = "SelectFunctionPanelPannerThetaSpreadPage";
        public const string SelectFunctionPanelPannerThetaWidthPage = "SelectFunctionPanelPannerThetaWidthPage";
        public const string SelectFunctionPanelPannerWidthPage = "SelectFunctionPanelPannerWidthPage";
        public const string SelectFunctionPanelThetaSubSection = "SelectFunctionPanelThetaSubSection";
        public const string SelectInput = "SelectInput";
        public const string SelectPanner = "SelectPanner";
    }
}
