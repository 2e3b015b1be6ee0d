/*
 * Adds a flag test for ValidationCodes that is true only when every bit of the tested code is set.
 */
namespace PRIRORA.RoutingEngine.Validation
{
  public static class ValidationCodesExtensions
  {
    public static bool HasBitFlag(this ValidationCodes validationCodes, ValidationCodes validationCode)
    {
      // For example, testing a two-bit code needs both bits present, and testing a zero code is
      // always true.
      return (validationCodes & validationCode) == validationCode;
    }
  }
}
