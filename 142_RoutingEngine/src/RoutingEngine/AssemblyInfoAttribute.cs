/*
 * Declares an attribute type whose constructor takes one string and keeps nothing.
 */
namespace RoutingEngine {
    class AssemblyInfoAttribute : global::System.Attribute {
        public AssemblyInfoAttribute(string str) {
        }
    }
}
