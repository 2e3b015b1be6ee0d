namespace PRIRORA.WelveZo.Implementation.Operations
{
    /// <summary>
    /// Base for operations that carry parameter states.
    /// Functionality is shared by:
    /// - UpdateParameterOperation
    /// - SetParameterOperation
    /// - RequestParameterOperation
    /// </summary>
    public abstract class ParameterOperation : Operation
    {
        #region Protected

        /// <summary>
        /// Defaults say the operation carries parameter data, no result code, and no default
        /// result.
        /// </summary>
        protected ParameterOperation()
        {
        }
        
        #endregion
        
        #region Properties

        /// <summary>
        /// The Result used for this operation's arguments when none is specified.
        /// </summary>
        public virtual Result DefaultResult
        {
            get { return Result.None; }
        }

        public virtual bool ContainsParameterData
        {
            get { return true; }            
        }
        
        public virtual bool ContainsResultCode
        {
            get { return false; }
        }

        #endregion
        
    }   // class ParameterOperation
}
