/*
 * Singleton adapter that answers IHasMemoryControllers by forwarding the controller count and each
 * GetIOMemoryController(i) call to AudioEngine.Instance, holding no state of its own.
 */
using PRIRORA.IODevice.Memory;

// ReSharper disable once CheckNamespace
namespace PRIRORA.AudioEngineLib.IO
{
    public class MemoryControllersProvider : IHasMemoryControllers
    {
        public static readonly MemoryControllersProvider Instance = new MemoryControllersProvider();




        /// <summary>
        /// Private, so Instance is the only object of this class.
        /// </summary>
        private MemoryControllersProvider()
        {
        }




        #region IHasMemoryControllers

        int IHasMemoryControllers.NumberOfControllers
        {
            get
            {
                return AudioEngine.Instance.NumberOfControllers;
            }
        }




        MemoryController IHasMemoryControllers.GetIOMemoryController(int i)
        {
            return AudioEngine.Instance.GetIOMemoryController(i);
        }

        #endregion IHasMemoryControllers
    }
}
