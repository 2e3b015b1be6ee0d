/*
 * Holds the layer name, layer and layer index for a bank group and exposes events that subclasses
 * raise when the bank or layer changes. The fields start as null, null and -1 and can only be set
 * by subclasses.
 */
namespace PRIRORA.GraphicsAssignerLib
{
	using System;

	public abstract class BankGroupAssigner
	{
		protected string m_layerName = null;
		protected IAssignerLayer m_layer = null;
		protected int m_layerIndex = -1;

        public event BankChangeDelegate OnBankChanged;

		public event LayerChangeDelegate OnLayerChanged;

		public string LayerName
		{
			get
			{
				return m_layerName;
			}
		}

		public IAssignerLayer Layer
		{
			get
			{
				return m_layer;
			}
		}

		public int LayerIndex
		{
            get
            {
                return m_layerIndex;
            }
		}

		protected void FireBankChangedEvent(int startIndex)
		{
            // Copying the delegate to a local first means a handler removed on another thread
            // between the check and the call cannot cause a null reference.
            var onBankChanged = OnBankChanged;
            if (onBankChanged != null)
            {
                onBankChanged(startIndex);
            }
        }

		protected void FireLayerChangedEvent(int index1, int index2)
		{
            var onLayerChanged = OnLayerChanged;
            if (onLayerChanged != null)
            {
                onLayerChanged(index1, index2);
            }
        }

        /// <summary>
        /// Writes three lines, each prefixed by preamble; a null layer prints "Null".
        /// </summary>
        protected void Show(string preamble)
		{
			Console.WriteLine(preamble + "LayerName: " + LayerName);
			Console.WriteLine(string.Format("{0}LayerIndex: {1}", preamble, LayerIndex));
			Console.WriteLine(preamble + "Layer: " + ((Layer == null) ? "Null" : Layer.ToString()));
		}
	}
}
