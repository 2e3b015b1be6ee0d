namespace PRIRORA.NetworkTypes
{
    /// <summary>The product family and series of a console model.</summary>
    public static class ModelExtensions
    {
        public static bool IsInLiveFamily(this Model model)
        {
            switch (model)
            {
                case Model.L100:
                case Model.L100Plus:
                case Model.L2:
                case Model.L2v1:
                case Model.L2v2:
                case Model.L2v3:
                case Model.L2v4:
                case Model.T2:
                case Model.T2v1:
                case Model.T2v2:
                case Model.T2v3:
                case Model.V2:
                case Model.V2v1:
                case Model.TV_X3:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsInBroadcastFamily(this Model model)
        {
            return model == Model.RP19_9RU || model.IsS500() || model.IsS300() || model.IsTcr();
        }

        public static bool IsS500(this Model model)
        {
            return model == Model.T500A || model == Model.T500AWithExternalClock ||
                   model == Model.T500AT25 || model == Model.T500AT25WithExternalClock;
        }

        public static bool IsS300(this Model model)
        {
            return model == Model.T300AT25 || model == Model.T300AT25WithExternalClock ||
                   model == Model.T300AT80 || model == Model.T300AT80WithExternalClock;
        }

        public static bool IsTcr(this Model model)
        {
            return model == Model.TCRAT25 || model == Model.TCRAT25WithExternalClock ||
                   model == Model.TCRAT80 || model == Model.TCRAT80WithExternalClock;
        }
    }
}
