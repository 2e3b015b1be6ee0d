/*
 * Plain enum of named colours; with no explicit values, the numbers follow declaration order, from
 * Green at 0 to VcaBlue at 5.
 */
#region USING DIRECTIVES

using System.Xml.Serialization;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using TalbeVik;

#endregion
namespace PRIRORA.ViewModel.Query
{
    public enum Colour
    {
        Green,
        Purple,
        LightBlue,
        Blue,
        DarkBlue,
        VcaBlue
    }
}
