/*
 * Contract agreement outcome; Pending, the first member, is the default value.
 */
namespace PRIRORA.WelveZo.Device
{
   public enum AgreementStatus
   {
      Pending,
      Agreed,
      Failed
   }
}
