/*
 * Scales images while keeping their aspect ratio. GetThumb fits an image inside a box without
 * enlarging it and returns a new thumbnail. Resize replaces the caller's image through its ref
 * parameter, disposing the old one, and takes its target size from a fixed-height, fixed-width or
 * longer-side rule.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace CMS.Util
{
	/// <summary>
	/// Image resize routine
	/// </summary>
	public class ImageResize
	{
		public ImageResize()
		{
		}

        public static System.Drawing.Image GetThumb(System.Drawing.Image _in, int _width, int _height)
        {
            int sWidth, sHeight;
            // A source that is wider in proportion than the box is limited by width, otherwise by
            // height; e.g. 800x600 into 200x200 has ratio 1.33 > 1, so it becomes 200 wide and
            // 600*200/800 = 150 high.
            if ((double)_in.Width / (double)_in.Height > (double)_width / (double)_height)
            {
                // A source smaller than the box keeps its own size, so it is never enlarged.
                sWidth = _in.Width > _width ? _width : _in.Width;
                sHeight = Convert.ToInt32((double)_in.Height * (double)sWidth / (double)_in.Width);
            }
            else
            {
                sHeight = _in.Height > _height ? _height : _in.Height;
                sWidth = Convert.ToInt32((double)(_in.Width * sHeight) / (double)_in.Height);
            }

            return _in.GetThumbnailImage(
				sWidth, 
				sHeight, 
				null, 
				IntPtr.Zero);
        }

        ///<summary>
        /// Resizes the specified image. Resized image is specified as maximum height
        /// and width. The image is resized keeping the aspect ratio.
        /// </summary>
        /// <param name="imgParPhoto">Image to resize.</param>
        /// <param name="iParMaxWidth">Maximum width of the resized image.</param>
        /// <param name="iParMaxHeight">Maximum height of the resized image.</param>
        /// <returns>True if resized.</returns>
        public static bool Resize(ref Image imgParPhoto, int iParMaxWidth, int iParMaxHeight, bool fixHeight, bool fixWidth)
        {
            // Works on a copy so the caller's image stays intact until the replacement exists.
            Image cImg = (Image)imgParPhoto.Clone();
            int iOriginalWidth = cImg.Width;
            int iOriginalHeight = cImg.Height;
            int iWidth, iHeight;
            double aspectRat = (double)cImg.Width / (double)cImg.Height;

            // Only an exact match of both maximums skips the work and returns false; every other
            // case resizes, possibly enlarging, and returns true.
            if (iOriginalWidth == iParMaxWidth && iOriginalHeight == iParMaxHeight)
            {
                cImg.Dispose();
                return false;
            }


            // fixHeight wins over fixWidth; with neither, the longer side takes its maximum and a
            // square counts as tall. E.g. 800x600 with max 200x200: ratio 1.33, width 200, height
            // (int)(200/1.33) = 150 after truncation.
            if (fixHeight)
            {
                iHeight = iParMaxHeight;
                iWidth = (int)(iHeight * aspectRat);
            }
            else
                if (fixWidth)
                {
                    iWidth = iParMaxWidth;
                    iHeight = (int)(iWidth / aspectRat);
                }
                else
                    if (cImg.Width > cImg.Height)
                    {
                        iWidth = iParMaxWidth;
                        iHeight = (int)(iWidth / aspectRat);
                    }
                    else
                    {
                        iHeight = iParMaxHeight;
                        iWidth = (int)(iHeight * aspectRat);
                    }
            // Outputs above 100 pixels on either side are redrawn with bicubic interpolation into
            // a 24-bit bitmap at the source resolution; smaller ones come from GetThumbnailImage.
            if (iWidth > 100 || iHeight > 100)
            {
                Bitmap cThumbnail = new Bitmap(iWidth, iHeight, PixelFormat.Format24bppRgb);
                cThumbnail.SetResolution(cImg.HorizontalResolution, cImg.VerticalResolution);
                Graphics cGraphic = Graphics.FromImage(cThumbnail);
                cGraphic.SmoothingMode = SmoothingMode.AntiAlias;
                cGraphic.CompositingQuality = CompositingQuality.HighQuality;
                cGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
                Rectangle cRectangle = new Rectangle(0, 0, iWidth, iHeight);
                cGraphic.DrawImage(cImg, cRectangle);
                cImg.Dispose();
                cImg = cThumbnail;
                cGraphic.Dispose();
                imgParPhoto.Dispose();
                // The clone handed back is separate from the intermediate bitmap, which is
                // disposed right after.
                imgParPhoto = (Image)cImg.Clone();
                cImg.Dispose();
                return true;
            }
            else
            {
                imgParPhoto.Dispose();
                imgParPhoto = cImg.GetThumbnailImage(iWidth, iHeight, null, IntPtr.Zero);
                cImg.Dispose();
                return true;
            }
        }
    }
}
