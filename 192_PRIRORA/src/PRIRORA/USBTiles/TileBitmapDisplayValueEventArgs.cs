/*
 * Wraps a TileBitmap in value event arguments. The bitmap is fixed in the constructor and exposed
 * read-only through Bitmap.
 */
using System.Drawing; 
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles
{
    public class TileBitmapDisplayValueEventArgs : ValueEventArgs
    {
        public TileBitmapDisplayValueEventArgs(TileBitmap bitmap)
        {
            m_bitmap = bitmap;
        }

        public TileBitmap Bitmap
        {
            get
            {
                return m_bitmap;
            }
        }

        private readonly TileBitmap m_bitmap;
    }
}
