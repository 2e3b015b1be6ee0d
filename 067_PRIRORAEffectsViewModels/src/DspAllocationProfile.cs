using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.ViewModels
{
	/**
		@class DspAllocationProfile
		@brief DSP使用率
	*/
    public class DspAllocationProfile
    {
		/**
		   @var DspAllocationProfile.numberOfDspBlocks
		   @brief DSPブロック数
	   */
        private readonly int numberOfDspBlocks;
		/**
		   @var DspAllocationProfile.numberOfDspBatches
		   @brief DSPバッチ数
	   */
        private readonly int numberOfDspBatches;
		/**
		   @var DspAllocationProfile.numberOfInUseBlocks
		   @brief 使用中のDSPブロック
	   */
        private readonly int numberOfInUseBlocks;
		/**
		   @var DspAllocationProfile.maxInUseBlocks
		   @brief 使用中DSPブロックの最大数
	   */
        private readonly int maxInUseBlocks;
		/**
		   @var DspAllocationProfile.maxDspBlocks
		   @brief DSPブロックの最大数
	   */
        private readonly int maxDspBlocks;
		/**
		   @var DspAllocationProfile.dspBlockSize
		   @brief DSPブロック長
	   */
        private readonly int dspBlockSize;

		/**
		   @var percentageDspUsedIncSpare
		   @brief 予備を含むDSP使用率
	   */
        private readonly double percentageDspUsedIncSpare;
		/**
		   @var percentageDspSpareInBatch
		   @brief 最新バッチの空き領域の使用率
	   */
        private readonly double percentageDspSpareInBatch;

		/**
			@fn DspAllocationProfile.DspAllocationProfile
			@brief インスタンス化する際の初期値設定。
			@param usageData DSP使用率
	   */
        public DspAllocationProfile(EffectsRackTypeDspUsageValueEventArgs.TypeDspUsageData usageData)
        {
            // Every count here is in blocks; the slot properties below multiply by the block size,
            // so a block size of zero makes every slot count zero.
            this.numberOfDspBlocks = usageData.NumDspBlocksAllocatedIncSpare;
            this.numberOfDspBatches = usageData.NumDspBatchesAllocated;
            this.numberOfInUseBlocks = usageData.NumInUseBlocks;
            this.maxInUseBlocks = usageData.MaxInUseBlocks;
            this.maxDspBlocks = usageData.MaxDspBlocks; 
            this.dspBlockSize = usageData.BlockSize;
            this.percentageDspUsedIncSpare = usageData.PercentageDspUsedIncSpare;
            this.percentageDspSpareInBatch = usageData.PercentageDspBatchSpare; 
        }

		/**
			@fn DspAllocationProfile.NumberOfDspBlocks
			@brief DSPブロック数
	   */
        public int NumberOfDspBlocks => this.numberOfDspBlocks;

		/**
			@fn DspAllocationProfile.NumberOfDspBatches
			@brief DSPバッチ数
	   */
        public int NumberOfDspBatches => this.numberOfDspBatches;

		/**
			@fn DspAllocationProfile.NumberOfDspSlaves
			@brief DSPスロット数
	   */
        public int NumberOfDspSlaves => this.numberOfDspBlocks * this.dspBlockSize;

		/**
			@fn DspAllocationProfile.NumberOfInUseSlaves
			@brief 使用中のDSPスロット数
	   */
        public int NumberOfInUseSlaves => this.numberOfInUseBlocks * this.dspBlockSize;

		/**
			@fn DspAllocationProfile.MaxDspSlaves
			@brief DSPスロット最大数
	   */
        public int MaxDspSlaves => this.maxDspBlocks * this.dspBlockSize;

		/**
			@fn DspAllocationProfile.MaxInUseSlaves
			@brief 使用中DSPスロットの最大数
	   */
        public int MaxInUseSlaves => this.maxInUseBlocks * this.dspBlockSize;

		/**
			@fn DspAllocationProfile.PercentageSlaves
			@brief スロットの占有率((使用中のDSPスロット数 / DSPスロット最大数)*100)
			@return 算出値
	   */
        public double PercentageSlaves => this.MaxInUseSlaves == 0 ? 0 : (((double)this.NumberOfInUseSlaves) / this.MaxDspSlaves) * 100;
		/**
			@fn DspAllocationProfile.PercentageTotal
			@brief 予備を含むDSP使用率
			@return 変数値
	   */
        public double PercentageTotal => this.percentageDspUsedIncSpare;
		/**
			@fn DspAllocationProfile.PercentageNotInUse
			@brief 最新バッチの空き領域の使用率
			@return 変数値
	   */
        public double PercentageNotInUse => this.percentageDspSpareInBatch;
		/**
			@fn DspAllocationProfile.PercentageInUse
			@brief 予備を含むDSP使用率 - 最新バッチの空き領域の使用率
			@return 算出値
	   */
        public double PercentageInUse => this.percentageDspUsedIncSpare - this.percentageDspSpareInBatch;
		/**
			@fn DspAllocationProfile.PercentageStartOfLatestBatch
			@brief バッチ無しまたはDSPバッチ数が0なら0、それ以外は
			　　   予備を含むDSP使用率 - 予備を含むDSP使用率 / DSPバッチ数
			@return 算出値
	   */
        public double PercentageStartOfLatestBatch => (this.Style == Batching.NotBatched || this.NumberOfDspBatches == 0) ? 0 : this.PercentageTotal - (this.PercentageTotal / this.NumberOfDspBatches);
		/**
			@fn DspAllocationProfile.Style
			@brief DSPバッチ数 == 0 ? 未知 :
				   DSPバッチ数 == DSPブロック数 ? バッチ無し : バッチ有り
		*/
        public Batching Style
        {
            get
            {
                // Zero batches is checked first, so a profile with zero batches and zero blocks
                // reports Unknown rather than NotBatched.
                if (this.NumberOfDspBatches == 0)
                {
                    return Batching.Unknown;
                }

                // One batch per block means no block shares a batch, which is treated as not
                // batched.
                if (this.NumberOfDspBatches == this.NumberOfDspBlocks)
                {
                    return Batching.NotBatched;
                }

                return Batching.Batched;
            }
        }
    }
}
