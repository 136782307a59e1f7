/*
 * Loads a WPF image in one of two ways: by pack URI from the application's Resources folder, or,
 * when embeddedResource is true, from a manifest resource stream found by name suffix.
 */
using System;
using System.Windows.Media.Imaging;
using FlexibleAssistant.Utility;

namespace FlexibleAssistant.Utility
{
	public static class ResourceImageHelper
	{
		public static BitmapImage GetResourceImage(string image, bool embeddedResource = false)
		{
			if( !embeddedResource )
				return new BitmapImage(new Uri($"pack://application:,,,/Resources/{image}"));

			var bigImage = new BitmapImage();
			bigImage.BeginInit();
			bigImage.StreamSource = ModelAssemblyHelper.GetResourceStream(image);
			bigImage.EndInit();
			// Freezing makes the image read-only and usable from other threads.
			bigImage.Freeze();
			return bigImage;
		}
	}
}
