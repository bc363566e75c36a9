/*
 * Offers static helpers for drawing, loading and recoloring images. Drawing goes through one
 * DrawImage overload that can add a drop shadow, a faded look or a disabled look, and it uses
 * colour matrices that are built once in the static constructor. The resource loaders copy the
 * embedded stream into memory before GDI+ decodes it, and the color-replacement methods build on
 * them. Other helpers make brightened or faded copies of an image or capture a control's on-screen
 * pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

using Cytera.Mesa;
using Cytera.Mesa.Util;

using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Util
{
	public class ImageUtils 
	{
		static readonly ColorMatrix ShadowColorMatrix;
		static readonly ImageAttributes ShadowImageAttributes;

		static readonly ColorMatrix FadedColorMatrix;
		static readonly ImageAttributes FadedImageAttributes;

		static ImageUtils() {
			ShadowColorMatrix = new ColorMatrix();
			ShadowImageAttributes = new ImageAttributes();
			FadedColorMatrix = new ColorMatrix();
			FadedImageAttributes = new ImageAttributes();

			// Zeroing the red, green and blue scales turns every pixel black, and an alpha of 0.25
			// draws it at a quarter of its opacity, which gives a soft shadow.
			ShadowColorMatrix.Matrix00 = 0.0F;
			ShadowColorMatrix.Matrix11 = 0.0F;
			ShadowColorMatrix.Matrix22 = 0.0F;
			ShadowColorMatrix.Matrix33 = 0.25F;
			ShadowImageAttributes.SetColorMatrix(ShadowColorMatrix);

			FadedColorMatrix.Matrix00 = 1.0F;
			FadedColorMatrix.Matrix11 = 1.0F;
			FadedColorMatrix.Matrix22 = 1.0F;
			// Only alpha is scaled: a fully opaque pixel (255) comes out at about 115.
			FadedColorMatrix.Matrix33 = 0.45F;
			FadedImageAttributes.SetColorMatrix(FadedColorMatrix);
		}

		public static void DrawImage(Graphics g, Image image, int x, int y) {
			DrawImage(g, image, x, y, false, true, Color.Empty);
		}

		public static void DrawImage(Graphics g, Image image, int x, int y, bool drawImageShadow, bool enabled, Color backColor) {
			DrawImage(g, image, x, y, drawImageShadow, enabled, false, backColor);
		}

		public static void DrawImage(Graphics g, Image image, int x, int y, bool drawImageShadow, bool enabled, bool faded, Color backColor) {
			if (image == null) return;
			int width = image.Width;
			int height = image.Height;
			DrawImage(g, image, x, y, width, height, drawImageShadow, enabled, faded, backColor);
		}

		/// <summary>
		/// Width and height are clamped to the bitmap, so a 32x32 request for a 16x16 image draws
		/// 16x16, and the image is never stretched.
		/// </summary>
		public static void DrawImage(Graphics g, Image image, int x, int y, int width, int height, bool drawImageShadow, bool enabled, bool faded, Color backColor) {
			if (image == null) return;
			
			// Work with a new instance of bitmap so that we don't 
			// change the apperance of the stock image.
			using (Bitmap imageBitmap = new Bitmap(image)) {

				width = Math.Min(width, imageBitmap.Width);
				height = Math.Min(height, imageBitmap.Height);

				if (enabled) {
					if (drawImageShadow) {
						// The shadow is drawn 2 pixels right and down first, and the image is then
						// drawn over it at the requested position.
						Rectangle r = new Rectangle(x + 2, y + 2, width, height);
						g.DrawImage(imageBitmap, r, 0, 0, width, height, GraphicsUnit.Pixel, ShadowImageAttributes);
						g.DrawImage(imageBitmap, x, y, width, height);
					} else if (faded) {
						Rectangle r = new Rectangle(x, y, width, height);
						g.DrawImage(imageBitmap, r, 0, 0, width, height, GraphicsUnit.Pixel, FadedImageAttributes);
					} else {
						g.DrawImage(imageBitmap, x, y, width, height);
					}

				}
				else {
					// The disabled branch ignores the shadow, faded and size arguments and draws
					// the whole bitmap, using backColor for the disabled effect.
					ControlPaint.DrawImageDisabled(g, imageBitmap, x, y, backColor);
				}
			}

		}

		public static Image LoadImageResource(Assembly assembly, string imageResourceName) {
			Stream s = assembly.GetManifestResourceStream(imageResourceName);
			// GDI+ needs the source stream to stay open while the image is alive, so the image is
			// loaded from an in-memory copy that stays with it. A resource name that is not found
			// gives a null stream, and FromStream then throws.
			Image img = Image.FromStream(CopyToMemory(s));
			s.Close();
			return img;
		}

		/// <summary>
		/// Rewinding to position 0 lets FromStream read from the start. A null stream is passed
		/// through as null.
		/// </summary>
		private static MemoryStream CopyToMemory(Stream s) {
			if (s == null) return null;
			MemoryStream ms = new MemoryStream();
			s.CopyTo(ms);
			ms.Position = 0;
			return ms;
		}

		public static Image LoadImageResource(Type type, string imageResourceName) {
			// This overload looks up the resource name relative to the namespace of the given
			// type.
			Stream s = type.Assembly.GetManifestResourceStream(type, imageResourceName);
			Image img = Image.FromStream(CopyToMemory(s));
			s.Close();
			return img;
		}

		public static Image LoadImageResourceWithColorReplacement(Type type, string imageResourceName, Color destForeColor, Color destBackColor) {
			// Black and white are taken as the source foreground and background colors.
			return LoadImageResourceWithColorReplacement(type, imageResourceName, Color.Black, Color.White, destForeColor, destBackColor);
		}

		public static Image LoadImageResourceWithColorReplacement(Type type, string imageResourceName, Color srcForeColor, Color srcBackColor, Color destForeColor, Color destBackColor) {
			// The loaded image is disposed once its pixels have been copied, and the caller owns
			// the returned bitmap.
			using (Image image = LoadImageResource(type, imageResourceName)) {
				Bitmap bitmap = CreateColorReplacedBitmap(image, srcForeColor, srcBackColor, destForeColor, destBackColor);
				return bitmap;
			}
		}

		public static Bitmap CreateColorReplacedBitmap(Image srcImage, Color destForeColor, Color destBackColor) {
			return CreateColorReplacedBitmap(srcImage, Color.Black, Color.White, destForeColor, destBackColor);
		}

		public static Bitmap CreateColorReplacedBitmap(Image srcImage, Color srcForeColor, Color srcBackColor, Color destForeColor, Color destBackColor) {
			Bitmap bitmap = new Bitmap(srcImage);
			ReplaceImageColors(bitmap, srcForeColor, srcBackColor, destForeColor, destBackColor);
			return bitmap;
		}

		public static void ReplaceImageColors(Bitmap bitmap, Color srcForeColor, Color srcBackColor, Color destForeColor, Color destBackColor) {
			int width = bitmap.Width;
			int height = bitmap.Height;

			for (int y=0; y < height; y++) {
				for (int x=0; x < width; x++) {
					// GetPixel is very slow, but we only do this process once at start-up, so it shouldn't be a problem.
					Color pixelColor = bitmap.GetPixel(x, y);
					// Fully transparent pixels are left alone, whatever their RGB values are.
					if (pixelColor.A != 0) {
						// Only RGB is compared, so a match ignores alpha, while the destination
						// color is written together with its own alpha.
						if (pixelColor.R == srcForeColor.R && pixelColor.G == srcForeColor.G && pixelColor.B == srcForeColor.B) {
							bitmap.SetPixel(x, y, destForeColor);
						}
						// Both tests read the original pixel. If the source foreground and
						// background share an RGB value, the background replacement is written
						// last and wins.
						if (pixelColor.R == srcBackColor.R && pixelColor.G == srcBackColor.G && pixelColor.B == srcBackColor.B) {
							bitmap.SetPixel(x, y, destBackColor);
						}
					}
				}
			}
		}

		public static Image CreateActiveImage(System.Drawing.Image sourceImage) {
			if (sourceImage == null) return null;

			// Clone the sourceImage
			using (Bitmap sourceBitmap = new Bitmap(sourceImage)) {
				// Pixels are read from one copy and written to another, so any pixel that is not
				// changed keeps its original value.
				Bitmap newBitmap = new Bitmap(sourceImage);

				int width = sourceBitmap.Width;
				int height = sourceBitmap.Height;

				for (int y=0; y < height; y++) {
					for (int x=0; x < width; x++) {
						Color c = sourceBitmap.GetPixel(x, y);
						// Only fully opaque pixels are adjusted, and partly transparent edges stay
						// as they are.
						if (c.A == 255) {
							short h,l,s;
							ColorUtils.ColorRGBToHLS(ColorUtils.CreateCOLORREF(c.R, c.G, c.B), out h, out l, out s);
							short newl = (short) l;
							short news = (short) s;
							// Lightness below 220 drops by 30 (but not below 0), and saturation
							// strictly between 80 and 220 rises by 10. For example, l=100 and
							// s=100 become l=70 and s=110, while l=230 and s=50 are left unchanged
							// and the pixel is not converted back.
							if (l < 220) {
								newl = (short) Math.Max(l-30, 0);
							}
							if (s > 80 && s < 220) {
								news = (short) (s+10);
							}
							if (news != s || newl != l) {
								int colorref = ColorUtils.ColorHLSToRGB(h, newl, news);
								Color newColor = Color.FromArgb(c.A, ColorUtils.GetRValue(colorref), ColorUtils.GetGValue(colorref), ColorUtils.GetBValue(colorref));							
								newBitmap.SetPixel(x, y, newColor);
							}
						}
					}

				}
				return newBitmap;
			}
		}

		public static Image CreateFadedImage(System.Drawing.Image sourceImage) {
			if (sourceImage == null) return null;

			// Clone the sourceImage
			using (Bitmap sourceBitmap = new Bitmap(sourceImage)) {
				int width = sourceBitmap.Width;
				int height = sourceBitmap.Height;

				// The new bitmap starts out transparent, so the faded draw gives the source's
				// colors with each alpha scaled by 0.45.
				Bitmap newBitmap = new Bitmap(width, height);

				using (Graphics g = Graphics.FromImage(newBitmap)) {
					Rectangle r = new Rectangle(0, 0, width, height);
					g.DrawImage(sourceBitmap, r, 0, 0, width, height, GraphicsUnit.Pixel, FadedImageAttributes);
				}

				return newBitmap;

			}
		}

		public static Image CaptureControlImage(Control control) {
			// Refresh runs before the copy so that the pixels on screen reflect the control's
			// current state.
			control.Refresh();

			Graphics graphics = control.CreateGraphics();
			IntPtr toDC = graphics.GetHdc();
			IntPtr fromDC = Win32.CreateCompatibleDC(toDC);

			IntPtr bmp = Win32.CreateCompatibleBitmap(toDC, control.Width, control.Height);
			Win32.SelectObject(fromDC, bmp);

			// RasterOperations.SourceCopy
			Win32.BitBlt(fromDC, 0, 0, control.Width, control.Height, toDC, 0, 0, 13369376);

			// The device context is released before the Graphics is disposed. The bitmap is
			// selected into the memory DC, so that DC is deleted before the bitmap itself.
			graphics.ReleaseHdc(toDC);
			graphics.Dispose();

			// FromHbitmap makes a GDI+ copy, which is why the GDI bitmap can be deleted afterward
			// while the returned image stays valid.
			Image img = Image.FromHbitmap(bmp);
			Win32.DeleteDC(fromDC);
			Win32.DeleteObject(bmp);
			return img;
		}


	}
}
