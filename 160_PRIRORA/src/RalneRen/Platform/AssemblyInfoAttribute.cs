/*
 * Attribute whose constructor takes a string and discards it, storing nothing.
 */
namespace RalneRen.Platform
{


    internal class AssemblyInfoAttribute : System.Attribute
    {


        public AssemblyInfoAttribute(string str)
        {
        }
    }





}
