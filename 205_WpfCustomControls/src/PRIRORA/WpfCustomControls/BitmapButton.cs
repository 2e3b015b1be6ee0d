namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A button drawn from bitmaps, one for each <see cref="PriroraButton.Checked"/> state, which its style gives.
    /// </summary>
    public class BitmapButton : PriroraButton
    {
    }
}
