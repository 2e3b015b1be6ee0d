/*
 * An attribute whose constructor takes one string and ignores it.
 */
namespace RoutingEngine.ClientServices
{
    using System ;

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
