using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
#if __ANDROID__
using Android.Graphics;
#endif

namespace PublicHousingApp.Utilities
{

    public static class ImageResizer
    {
        public static byte[] ResizeImage(byte[] imageData, float maxWidth, float maxHeight)
        {
            byte[] result = imageData;
#if __ANDROID__
            result = ResizeImageAndroid(imageData, maxWidth, maxHeight);
#else
            throw new NotSupportedException();
#endif
            return result;
        }

        static void CalculateNewSize(float maxWidth, float maxHeight, float originalWidth, float originalHeight, out int newWidth, out int newHeight)
        {
            var widthRatio = maxWidth / originalWidth;
            var heightRatio = maxHeight / originalHeight;
            var scaleFactor = (widthRatio < heightRatio) ? widthRatio : heightRatio;
            newHeight = Convert.ToInt32(originalHeight * scaleFactor);
            newWidth = Convert.ToInt32(originalWidth * scaleFactor);
        }

#if __ANDROID__
        static byte[] ResizeImageAndroid(byte[] imageData, float maxWidth, float maxHeight)
        {
            // Load the bitmap
            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            // get original width and  height
            int originalWidth = originalImage.Width;
            int originalHeight = originalImage.Height;
            // compute the final width and height imageviews 
            // will have
            int newWidth;
            int newHeight;
            CalculateNewSize(maxWidth, maxHeight, originalWidth, originalHeight, out newWidth, out newHeight);
            Debug.WriteLine ($"Image resizer New image size: {newWidth}, {newHeight}");
            // create a scaled bitmap
            Bitmap scaledImage = Bitmap.CreateScaledBitmap(originalImage, newWidth, newHeight, false);
            using (var ms = new MemoryStream())
            {
                scaledImage.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                // Frees both bitmaps' native pixels, which the GC alone releases late.
                scaledImage.Recycle();
                originalImage.Recycle();
                return ms.ToArray();
            }
        }
#endif

        static byte[] ResizeImageAll(byte[] imageData, float maxWidth, float maxHeight)
        {
            var outStream = new MemoryStream();
            using (DeflateStream defStream = new DeflateStream(outStream, CompressionLevel.SmallestSize)) 
            {
                defStream.Write(imageData, 0, imageData.Length);
            }
            return outStream.ToArray ();
        }
    }
}
