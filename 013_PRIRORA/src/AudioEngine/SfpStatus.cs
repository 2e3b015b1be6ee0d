/*
 * Plain mutable holder for one SFP reading: a presence flag plus receive power, transmit power,
 * temperature and Vcc as floats.
 */
namespace AudioEngine
{
    class SfpStatus
    {
        /// <summary>
        /// The fields start at false and 0 until assigned. The setters store values as given, with
        /// no range check or unit conversion.
        /// </summary>
        private bool sfpPresent;
        private float rxPower;
        private float txPower;
        private float temperature;
        private float vcc;

		public bool SfpPresent
		{
			get
			{
				return this.sfpPresent;
			}
			set
			{
				this.sfpPresent = value;
			}
		}

		public float RxPwr
		{
			get
			{
				return this.rxPower;
			}
			set
			{
				this.rxPower = value;
			}
		}

		public float TxPwr
		{
			get
			{
				return this.txPower;
			}
			set
			{
				this.txPower = value;
			}
		}

		public float Temp
		{
			get
			{
				return this.temperature;
			}
			set
			{
				this.temperature = value;
			}
		}

		public float Vcc
		{
			get
			{
				return this.vcc;
			}
			set
			{
				this.vcc = value;
			}
		}
    }
}
