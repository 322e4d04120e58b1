/*
 * Decodes image bytes and reads the EXIF orientation tag from the file at the given path. It
 * rotates the bitmap for the 90°, 180° and 270° cases and re-encodes the result as PNG. The pixels
 * come from the byte array and the orientation comes only from the file, so both must describe the
 * same image. The async interface method simply runs the synchronous Android version.
 */
using Android.Graphics;
using Android.Media;
using LorreLio.Interfaces;

using System.IO;
using System.Threading.Tasks;

namespace XamFormsImageResize {
  public class CorrectImageOrientation : ICorrectImageOrientation {
    /// <summary>
    /// There is no await inside, so the work runs synchronously on the caller's thread and the
    /// returned task is already complete.
    /// </summary>
    public async Task<byte[]> CorrectOrientation( byte[] imageData, string filename ) {
      return CorrectOrientationAndroid( imageData, filename );
    }

    public byte[] CorrectOrientationAndroid( byte[] imageData, string filename ) {
      BitmapFactory.Options options = new BitmapFactory.Options() {InPurgeable = true};

      var originalImage = BitmapFactory.DecodeByteArray( imageData, 0, imageData.Length, options);

      var matrix = new Matrix();
      var exif = new ExifInterface( filename );

      // A missing tag yields 0 (Undefined), which is left as it is.
      Orientation orientation = ( Orientation )exif.GetAttributeInt( ExifInterface.TagOrientation, 0 );

      Bitmap rotatedImage = originalImage;

      switch( orientation ) {
        case Orientation.Rotate180:
          matrix.PreRotate( 180 );//rotate 180 degrees clockwise
          // The matrix produces a new bitmap. For 90° and 270° the dimensions swap, so a 4000×3000
          // source becomes 3000×4000.
          rotatedImage = Bitmap.CreateBitmap( originalImage, 0, 0, rotatedImage.Width, rotatedImage.Height, matrix, false );
          matrix.Dispose();
          matrix = null;
          break;
        case Orientation.Rotate90:
          matrix.PreRotate( 90 );//rotate 90 degrees clockwise
          rotatedImage = Bitmap.CreateBitmap( originalImage, 0, 0, rotatedImage.Width, rotatedImage.Height, matrix, false );
          matrix.Dispose();
          matrix = null;
          break;
        case Orientation.Rotate270:
          matrix.PreRotate( 270 );//rotate 270 degrees clockwise
          rotatedImage = Bitmap.CreateBitmap( originalImage, 0, 0, rotatedImage.Width, rotatedImage.Height, matrix, false );
          matrix.Dispose();
          matrix = null;
          break;
        case Orientation.Undefined:
        case Orientation.Normal:
        case Orientation.FlipHorizontal:
        case Orientation.FlipVertical:
        case Orientation.Transpose:
        case Orientation.Transverse:
          //Do nothing
          break;
        // Any value outside the listed cases, such as an unknown tag value, is treated as a 90°
        // rotation.
        default:
          matrix.PreRotate( 90 );//rotate 90 degrees clockwise
          rotatedImage = Bitmap.CreateBitmap( originalImage, 0, 0, rotatedImage.Width, rotatedImage.Height, matrix, false );
          matrix.Dispose();
          matrix = null;
          break;
      }

      // When no rotation happened rotatedImage is this same bitmap, so it is kept for the compress below.
      if( rotatedImage != originalImage )
        originalImage.Recycle();

      using( var resizedImage = new MemoryStream() ) {
        // PNG is lossless, so the quality argument has no effect. The rotated bitmap is recycled
        // once its bytes are in the stream.
        rotatedImage.Compress( Bitmap.CompressFormat.Png, 100, resizedImage );
        rotatedImage.Recycle();
        return resizedImage.ToArray();
      }
    }
  }
}
