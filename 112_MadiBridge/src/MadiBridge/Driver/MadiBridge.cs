/*
 * Defines a device driver, its factory and its general-purpose I/O (GPI) channel classes. The
 * factory creates the driver, whose GPI builder turns an Expanded profile into four GpiInput ports
 * and an Interleaved profile into four GpiOutput ports. After the I/O is built and registered, the
 * driver gathers the ownership contexts of every I/O reporting the Interlocked domain and hands
 * them to each ownership macro that is set. GpiOutput reports that domain and implements IOwnable,
 * so its enforcer's context is collected; it also supports snapshot take and recall through its
 * parameter collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.MadiBridge;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.MadiBridge.Driver;
using PRIRORA.MadiBridge.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

namespace MadiBridge.Driver {
   [DeviceSpecification(64, 64, 4, 4, 0, 0, PsuCount = 2, ImplementsPriroraConMonProtocol = true)]
   [DeviceClassification("MADI Bridge", false)]
   [MadiBridgeDeviceContracts]
   internal sealed class MadiBridgeDeviceDriver : PriroraDanteDeviceDriver,
                                                    IOwnable
   {
      #region CLASS VARIABLES
      /// <summary>
      /// Shared by every driver instance through the Trace override; InfoTraceSource below is the
      /// separate Information-level source behind InfoTrace.
      /// </summary>
      private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(
                               "MadiBridge.Driver.MadiBridgeDeviceDriver");

      private static readonly SeverityTraceSource InfoTraceSource = new SeverityTraceSource(
                           "MadiBridge.Driver.MadiBridgeDeviceDriver(info)",
                               SourceLevels.Information);
      #endregion CLASS VARIABLES

      #region INSTANCE VARIABLES

      /// <summary>
      /// Read by the explicit IOwnable.OwnershipContext property, which dereferences it directly
      /// with no null check, unlike GpiOutput's property.
      /// </summary>
      private LocalOwnershipEnforcer ownershipContext;
      /// <summary>
      /// Extra parameters attached after the base ones in AttachDeviceParameters; null entries are
      /// skipped there.
      /// </summary>
      private List<DeviceParameter> attachableParameters;
      private IBuildsPriroraConMonDeviceParameters PRIRORAConMonDeviceParameters;
      private EnumeratedParametersCollection<DeviceParameterId> DeviceParameters;
      /// <summary>
      /// The three macros are filtered for null before registration, so any of them may be left
      /// unset.
      /// </summary>
      private OwnershipMacroDeviceParameter FirstOwnershipMacro;
      private OwnershipMacroDeviceParameter SecondOwnershipMacro;
      private OwnershipMacroDeviceParameter ThirdOwnershipMacro;
      private LocalOwnershipStateDeviceParameter LocalOwnershipState;

      #endregion INSTANCE VARIABLES

      #region INTERFACE IMPLEMENTATION


      IOwnershipContext IOwnable.OwnershipContext => ownershipContext.OwnershipContext;


      public override string ParameterNamePrefix => "MadiBridge.Device.";
      public override SeverityTraceSource Trace => TraceSource;
      public override SeverityTraceSource InfoTrace => InfoTraceSource;


      #endregion INTERFACE IMPLEMENTATION

      #region STATIC METHODS
      #endregion STATIC METHODS

      #region CONSTRUCTORS

      public MadiBridgeDeviceDriver(IHostsDevices ioHost, ushort absoluteIndex) : base(ioHost, absoluteIndex)
      {
         // Called only after the base constructor has finished with the host and index.
         FinishInit();
      }

      #endregion CONSTRUCTORS

      #region INSTANCE METHODS
      
      /// <summary>
      /// Gives each ownership macro the ownership contexts of the interlocked I/O, so the macros
      /// can act on those channels as a group.
      /// </summary>
      private void RegisterOwnershipContextsWithMacros()
      {
          // WhereNotNull drops unset macros; if all three are null, the array is empty and the
          // loop below does nothing.
          var ownershipMacros = 
                        new OwnershipMacroDeviceParameter[] {
                                                          FirstOwnershipMacro, 
                                                          SecondOwnershipMacro, 
                                                          ThirdOwnershipMacro, 
                                            }.WhereNotNull().ToArray();

          // The filter keeps I/O whose domain equals Interlocked, and OfType then drops any that
          // are not IOwnable. A GpiOutput whose enforcer is unset still passes and adds a null
          // context, since its property uses the null-conditional operator.
          var contexts = 
                        DanteDeviceIO
                          .Where(io => io.OwnershipDomainId ==
                                                                   DomainId.Interlocked )
                        .OfType<IOwnable>()
                        .Select(ownable => ownable.OwnershipContext)
                        .ToArray();

          // Every macro receives the same contexts array rather than its own copy.
          foreach (OwnershipMacroDeviceParameter macro in ownershipMacros )
               {
                 macro.RegisterOwnershipContexts(contexts);
               }
      }
      #endregion INSTANCE METHODS

      #region OVERRIDE METHODS


      /// <summary>
      /// Supplies the builder that decides between GPI inputs and outputs from the profile's
      /// IoStyle.
      /// </summary>
      protected override DeviceIOBuilder GetGpiChannelsBuilder()
      {
            return new GpiChannelsBuilder();
      }

      protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
      {
            return new MadiBridgeDiagnosticEventsBuilder();
      }

      //------------------------------------------------------------------
      public override
                  IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
      {
          // Returns the field as it stands; nothing in this class assigns it, so the base class
          // gets whatever it holds.
          return PRIRORAConMonDeviceParameters;
      }

      //------------------------------------------------------------------
      protected override void HandleBuiltAndRegisteredIO()
      {
            // Registration comes after the I/O has been built and registered, so the I/O can be
            // found through DanteDeviceIO, and it finishes before the base handler runs.
            RegisterOwnershipContextsWithMacros();

            base.HandleBuiltAndRegisteredIO();
      }

      protected override void AttachDeviceParameters(Host netHost)
      {
            // Base parameters are attached first; this driver's extra parameters follow in list
            // order.
            base.AttachDeviceParameters( netHost );

            foreach ( DeviceParameter p in attachableParameters.WhereNotNull() )
            {
                  AttachParameter(p);
            }
      }

      #endregion OVERRIDE METHODS
   }

   /// <summary>
   /// Builds one plain DiagnosticEvent per event id and slot, with no device-specific subclass.
   /// </summary>
   internal sealed class MadiBridgeDiagnosticEventsBuilder : DiagnosticEventsBuilder<DiagnosticEvent>
   {
        protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
        {
            return new DiagnosticEvent(eventId, slot);
        }
    }

    internal sealed class GpiChannelsBuilder : DeviceIOBuilder
   {
      //--------------------------------------------------------------
         public override DeviceIO[] BuildDeviceIO( IoFamilyProfile ioFamilyProfile )
         {
               // The style picks the direction: Expanded yields inputs and Interleaved yields
               // outputs. None throws ArgumentException, and any other value throws
               // ArgumentOutOfRangeException.
               switch ( ioFamilyProfile.IoStyle )
               {
                  case IoStyle.None:
                        throw new ArgumentException();

                  case IoStyle.Expanded:
                        // Range(start: 1, count: 4) yields 1, 2, 3, 4, so jack-panel port numbers
                        // are one-based, and all four share the profile's slot.
                        return Enumerable.Range(start: 1,
                                                count: 4)
                                         .Select(
                                          portNumber => new
                                                 GpiInput(ioFamilyProfile.Slot,
                                                                             portNumber))
                                         .ToArray();

                  case IoStyle.Interleaved:
                        // Same one-based numbering, 1 to 4, as the input case, but builds
                        // GpiOutput objects.
                        return Enumerable.Range(start: 1,
                                                count: 4)
                                         .Select(
                                          portNumber => new
                                                 GpiOutput(ioFamilyProfile.Slot,
                                                                             portNumber))
                                         .ToArray();

                  default:
                        throw new ArgumentOutOfRangeException();
               }
         }
   }
      //----------------------------------------------------------------
   

   //------------------------------------------------------------------
   internal sealed class GpiInput : DanteDeviceIO
   {
      #region CLASS VARIABLES

      private static readonly SeverityTraceSource TraceSource =
                  new SeverityTraceSource( "MadiBridge.Driver.GpiInput" );

      #endregion CLASS VARIABLES

      #region PROPERTIES

      /// <summary>
      /// Distinct from the driver's "MadiBridge.Device." prefix and the output's
      /// "MadiBridge.GpioOutput." prefix, so input parameter names stay apart.
      /// </summary>
      protected override string ParameterNamePrefix => "MadiBridge.GpioInput.";

      #endregion PROPERTIES


      #region INSTANCE VARIABLES

      private IBuildsPriroraConMonDeviceParameters PRIRORAConMonDeviceParameters;

      #endregion INSTANCE VARIABLES


      //--------------------------------------------------------------------
      public override SeverityTraceSource Trace => TraceSource;

      #region CONSTRUCTORS
      #endregion CONSTRUCTORS

      #region PUBLIC METHODS

      #region INTERFACE IMPLEMENTATION
      #endregion INTERFACE IMPLEMENTATION

      #region STATIC METHODS
      #endregion STATIC METHODS

      #region INSTANCE METHODS

      #endregion INSTANCE METHODS

      //---------------------------------------------------------------
      public override
                  IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
      {
          return PRIRORAConMonDeviceParameters;
      }



      /// <summary>
      /// Passes IoStyle.Expanded to the domains builder, matching the switch case that creates
      /// inputs. The base call runs before the assert, so a null slot reaches the domains builder
      /// before it is checked.
      /// </summary>
      public GpiInput(Slot slotAndIndex, int portNumberOnJackPanel ) : 
                  base(new GpiChannelDomainsBuilder(slotAndIndex, portNumberOnJackPanel, IoStyle.Expanded))
      {
            PriroraAssert.Assert( slotAndIndex != null );
      }

      #endregion PUBLIC METHODS
   }

   //------------------------------------------------------------------
   internal sealed class GpiOutput : DanteDeviceIO,
                                                      IOwnable,
                                                      ISnapshottable
   {
      #region CLASS VARIABLES

      private static readonly SeverityTraceSource TraceSource =
                  new SeverityTraceSource( "MadiBridge.Driver.GpiOutput" );

      #endregion CLASS VARIABLES

      #region PROPERTIES

      protected override string ParameterNamePrefix => "MadiBridge.GpioOutput.";

      #endregion PROPERTIES


      #region INSTANCE VARIABLES

      private IBuildsPriroraConMonDeviceParameters PRIRORAConMonDeviceParameters;
      /// <summary>
      /// Parameter collection behind both snapshot methods; when it is null, TakeSnapshot returns
      /// null and ApplySnapshot returns false.
      /// </summary>
      private PRIRORA.IODevice.Control.EnumeratedParametersCollection
                                                   <GpiOutputParameterId> ParameterNames;
      private LocalOwnershipEnforcer OwnershipContext;

      #endregion INSTANCE VARIABLES


      //--------------------------------------------------------------------
      public override SeverityTraceSource Trace => TraceSource;

      #region CONSTRUCTORS
      #endregion CONSTRUCTORS

      #region PUBLIC METHODS

      #region INTERFACE IMPLEMENTATION

      /// <summary>
      /// Yields null when no enforcer is set instead of throwing.
      /// </summary>
      IOwnershipContext IOwnable.OwnershipContext => OwnershipContext?.OwnershipContext;

      #endregion INTERFACE IMPLEMENTATION

      #region STATIC METHODS
      #endregion STATIC METHODS

      #region INSTANCE METHODS

      #endregion INSTANCE METHODS


      //---------------------------------------------------------------
      public override
                  IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
      {
            return PRIRORAConMonDeviceParameters;
      }

      public Dictionary<object, object> TakeSnapshot()
      {
            // Copied to a local so the null check and the call below use the same reference.
            var parameters = ParameterNames;

            if ( parameters == null )
            {
                 return null;
            }

            // Delegates the capture to the collection, which returns the state dictionary.
            return parameters.TakeSnapshotOfParameterStates();
      }

      public bool ApplySnapshot( Snapshot snapshot )
      {
            if ( ParameterNames == null )
            {
               return false;
            }

            // Parameters are put into recall order first, so the snapshot is applied in that
            // sequence rather than in declaration order.
            var orderedSequence = 
                        ParameterNames.OrderForSnapshotRecall();

            return orderedSequence.ApplySnapshot( snapshot );
      }

      /// <summary>
      /// Uses IoStyle.Interleaved, matching the switch case that creates outputs.
      /// </summary>
      public
         GpiOutput(Slot slotAndIndex, int portNumberOnJackPanel) :
            base(new GpiChannelDomainsBuilder(slotAndIndex, portNumberOnJackPanel, IoStyle.Interleaved))
      {
      }

      protected override void Dispose(bool disposing)
      {
            try
            {
                  if (disposing)
                  {
                        // Like the interface property above, this skips an unset enforcer.
                        OwnershipContext?.Dispose();
                  }
            }
            finally
            {
                  // Sits in finally so that base disposal still runs if disposing the enforcer
                  // throws.
                  base.Dispose(disposing);
            }
      }

      /// <summary>
      /// Fixed at Interlocked, so every GpiOutput passes the driver's domain filter when ownership
      /// contexts are collected.
      /// </summary>
      public override DomainId? OwnershipDomainId => DomainId.Interlocked;

      #endregion PUBLIC METHODS
   }

   //------------------------------------------------------------------
   internal class MadiBridgeDeviceDriverFactory : DeviceDriverFactory
   {
      /// <summary>
      /// Set once by the constructor from the classification passed in; there is no setter after
      /// that.
      /// </summary>
      public override DanteDeviceClassification DeviceClassification { get; }

      /// <summary>
      /// Names the driver type this factory creates, matching what CreateDevice returns.
      /// </summary>
      public override Type DeviceType => typeof( MadiBridgeDeviceDriver );


      internal MadiBridgeDeviceDriverFactory( MadiBridgeDeviceClassification classification )
      {
         DeviceClassification = classification;
      }

      //------------------------------------------------------------
      protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost )
      {
            // Each call creates a new driver for the given host and index; the factory keeps no
            // reference to it.
            return new MadiBridgeDeviceDriver( host, indexOnHost );
      }
   }
}
