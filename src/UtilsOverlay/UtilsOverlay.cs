/*
 * Snaps a screen scale to three values: below 0.60 gives 0.5, 0.60 up to 0.80 gives 0.70, and 0.80
 * or more gives 0.90.
 */
namespace UtilsOverlay
{
	public class UtilsOverlay
	{
		public static double ConvertScaleToNewFormat(double scale)
		{
			// A NaN scale fails every comparison below and is returned unchanged.
			double newScale = scale;

			// Support Old/New format of screen scale

			if (scale < 0.60)
			{
				newScale = (double)50 / 100;
			}
			else if ((scale >= 0.60) && (scale < 0.80))
			{
				newScale = 0.70f;
			}
			else if (scale >= 0.80)
			{
				newScale = 0.90f;
			}

			return newScale;
		}
	}
}
