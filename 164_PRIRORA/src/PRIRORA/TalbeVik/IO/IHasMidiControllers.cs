namespace PRIRORA.TalbeVik.IO
{
    /// <summary>
    /// Gives indexed access to MIDI controllers; index is zero-based.
    /// </summary>
    public interface IHasMidiControllers
    {
        ///<summary>
        /// Returns the <see cref="MidiController"/> specified by the given index.
        ///</summary>
        ///<param name="index">The zero-based index of the <see cref="MidiController"/>.</param>
        ///<returns>A <see cref="MidiController"/>.</returns>
        MidiController GetMidiController(int index);
    }
}
