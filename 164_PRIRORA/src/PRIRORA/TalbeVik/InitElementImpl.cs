namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// Signature of an init step that receives the shared init parameters.
    /// </summary>
    public delegate void InitElementImpl(InitParameters parameters);
}
