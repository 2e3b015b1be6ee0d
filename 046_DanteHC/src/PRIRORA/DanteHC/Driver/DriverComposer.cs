/*
 * Entry point that prepares the DanteHC driver. ComposeDriver registers the snapshot parameter id
 * type, then runs the extension composition step, then registers both driver factories with the
 * global Dante driver factory, each paired with its classification singleton.
 */
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.DanteHC.Driver
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            Snapshot.AddKnownTypes(typeof(GpiOutputParameterId));
            ComposeExtensions();
            RegisterDeviceDriverFactories();
        }

        private static void ComposeExtensions()
        {

        }

        private static void RegisterDeviceDriverFactories()
        {
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(
                new global::DanteHC.Driver.DanteHcDeviceDriverFactory(DanteHcDeviceClassification.Instance),
                new global::DanteHC.Driver.DanteHcSrcDeviceDriverFactory(DanteHcSrcDeviceClassification.Instance)
            );
        }
    }
}
