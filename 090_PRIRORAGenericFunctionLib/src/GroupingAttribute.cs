namespace PRIRORA.GenericFunctionLib {
    using System;


    //
    // GroupingAttribute
    //
    // This attribute is used to attach a grouping name to a class.
    //
    // usage:
    // [Grouping( "OurGroup_Over_Top" )].
    //
    // The Check method returns the grouping of the object's class if it has one,
    // otherwise the default grouping.
    //
    [AttributeUsage( AttributeTargets.Class, AllowMultiple=false )]
    public sealed class GroupingAttribute : Attribute
    {
        public GroupingAttribute( string grouping )
        {
            this.Grouping = grouping;
        }

        public string Grouping { get; }

        public static string Check( object itemToCheckForAttribution, string defaultGrouping )
        {
            // Inherited attributes count too. AllowMultiple=false means a count other than 1 can
            // only be 0, which gives the default.
            object[]  customAttributes = itemToCheckForAttribution.GetType().GetCustomAttributes( typeof ( GroupingAttribute ), true );

            return customAttributes.Length != 1 ? defaultGrouping : ((GroupingAttribute)customAttributes[0]).Grouping;
        }
    }
}
