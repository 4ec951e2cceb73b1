/*
 * Supplies contact colors as hex strings, picking one entry of a fixed ten-color palette at
 * random.
 */
using System;


namespace Flamingo.Common.Utils
{
	public static class ColorUtils
	{
		public static readonly string[] UsableContactColors;

		/// <summary>
		/// One shared Random, so repeated calls draw from a single sequence.
		/// </summary>
		private static readonly Random _random = new Random();

		static ColorUtils()
		{
			UsableContactColors = new string[]
			{
				"#e57262", "#99639a", "#459e70", "#adb2d0", "#0cada1",
				"#6c89ca", "#f2c561", "#9ac066", "#d684a1", "#a78564"
			};
		}

		public static string GetRandomColor()
		{
			var index = _random.Next(UsableContactColors.Length);

			return UsableContactColors[index];
		}
	}
}
