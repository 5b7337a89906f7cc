using System;
using wyDay.TurboActivate;

namespace PdfSplitter
{
	/// <summary>
	/// Checks the licence with the licensing client and keeps the edition that the last successful
	/// check gave. The edition is Basic until a check succeeds.
	/// </summary>
	internal static class LicenseManager
	{
		public enum Edition
		{
			Basic,
			Pro
		}

		public static TurboActivate TurboActivate = new TurboActivate();

		public static Edition ApplicationEdition { get; private set; }

		/// <summary>
		/// Throws unless the licence is genuine; the licence's flags carry its edition.
		/// </summary>
		public static void Validate()
		{
			var result = TurboActivate.IsGenuine(out int flags);
			if (result != IsGenuineResult.Genuine && result != IsGenuineResult.GenuineFeaturesChanged)
			{
				throw new Exception(string.Format("The licence check answered {0}", result));
			}

			ApplicationEdition = (Edition)flags;
		}
	}
}
