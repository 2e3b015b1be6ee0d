namespace PRIRORA.ProjectLib
{
    /// <summary> A dummy work element. </summary>
    public class DummyWorkElement : WorkElement
    {
        /// <summary> Creates a basic instance of this class. </summary>
        /// <param name="jobId"> Command identifier. </param>
        /// <param name="description"> Describes this work element. </param>
        public DummyWorkElement(int jobId, string description)
            : base(jobId, description)
        {
        }

        /// <summary>
        /// Does nothing; used where a work element is required but no work exists.
        /// </summary>
        protected override void DoTheWork()
        {
        }
    }
}
