/*
 * Assembly attribute that keeps a date text as given; Date is set only when the text matches
 * yyyy-MM-dd exactly in the invariant culture, and otherwise stays default(DateTime).
 */
using System;
using System.Globalization;

namespace PelneVan.Core
{
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ProductDateAttribute : Attribute
	{
		public ProductDateAttribute(string dateSource)
		{
			if (dateSource == null)
			{
				throw new ArgumentNullException("dateSource");
			}

			DateSource = dateSource;

			DateTime date;
			if (DateTime.TryParseExact(dateSource, "yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out date))
			{
				Date = date;
			}
		}

		public DateTime Date
		{
			get;
			private set;
		}

		public string DateSource
		{
			get;
			private set;
		}
	}
}
