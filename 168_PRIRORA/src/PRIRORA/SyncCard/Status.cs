/*
 * Wraps single status bytes from the sync card in small holders, each pairing the raw byte with an
 * enum that names its bits. Callers test bits through the shared base methods or read the raw byte
 * through Bits.
 */
namespace PRIRORA.SyncCard
{
   public abstract class StatusBits
   {
      protected StatusBits()
      {
      }

      protected byte m_bits;

      /// <summary>
      /// Returns true when the mask shares at least one set bit with m_bits; for example 0x12
      /// tested with 0x02 gives true. The argument is unboxed to byte, so it must be a boxed byte
      /// or a byte-based enum such as these; a boxed int throws InvalidCastException.
      /// </summary>
      public bool IsBitSet( object bits )
      {
         return ( ( m_bits & (byte) bits ) != 0 );
      }

      /// <summary>
      /// Computes the same test as IsBitSet, so a combined mask such as 0x03 is true if either bit
      /// is set.
      /// </summary>
      public bool AnyBitsSet( object bits )
      {
         return ( ( m_bits & (byte) bits ) != 0 );
      }
   }


   public class StatusGBits : StatusBits
   {
      public StatusGBits( byte statusBits )
      {
         m_bits = statusBits;
      }

      public enum EStatusGBits : byte
      {
         VideoSyncs                    = 0x01,
         GeneratorLockedToReference    = 0x02,
         ReceivingMidiInformation      = 0x04,
         ReceivingMidiQfTimecode       = 0x08,
         ReceivingTimecode             = 0x10,
         ReceivingIncDecTimecode       = 0x20,
         Rs422RxReceived               = 0x40
      }

      public byte Bits
      {
         get
         {
            return m_bits;
         }
      }
   }


   public class StatusMBits : StatusBits
   {
      public StatusMBits( byte statusBits )
      {
         m_bits = statusBits;
      }

      /// <summary>
      /// These values are consecutive numbers rather than single bits, so masking with Core (0)
      /// gives false from both tests.
      /// </summary>
      public enum EStatusMBits : byte
      {
         Core     = 0,
         Download = 1,
         Main     = 2
      }

      public byte Bits
      {
         get
         {
            return m_bits;
         }
      }
   }


   public class TrackArmStatusBits : StatusBits
   {
      public TrackArmStatusBits( byte statusBits )
     {
         m_bits = statusBits;
     }

     public enum ETrackArmStatusBits : byte
      {
         A1           = 0x01,
         A2           = 0x02,
         A3           = 0x04,
         A4           = 0x08,
         Video        = 0x10,
         Assemble     = 0x20,
         InsertFlag   = 0x40
      }

      public byte Bits
      {
         get
         {
            return m_bits;
         }
      }
   }
}
