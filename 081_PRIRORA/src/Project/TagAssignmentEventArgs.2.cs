namespace Project
{
  using System;

  using PRIRORA.ProjectLib;

  /// <summary>
  ///  Event Args carrying data to be assigned to a tagged field
  /// </summary>
  class TagAssignmentEventArgs : EventArgs
  {

    /// <summary>
    /// Contains the tag for the field data.  The tag is used to identify which field
    /// this data are for
    /// </summary>
    private string tag = null;

    /// <summary>
    /// Contains the data to be assigned to given field identified
    /// </summary>
    private TagAssignmentData data = null;

    /// <summary>
    /// Gets or sets the Tag attribute
    /// </summary>
    public String Tag
    {
      get
      {
        // Both fields start as null until a caller sets them; the class makes no checks.
        return this.tag;
      }

      set
      {
        this.tag = value;
      }
    }

    /// <summary>
    /// Gets or sets the Data attribute
    /// </summary>
    public TagAssignmentData Data
    {
      get
      {
        return this.data;
      }

      set
      {
        this.data = value;
      }
    }
  }
}
