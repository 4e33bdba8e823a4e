/*
 * Assembly attribute that keeps a URI text as given; Uri is set only when the text forms an
 * absolute URI, and otherwise stays null.
 */
using System;

namespace PelneVan.Core
{
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ProductUriAttribute : Attribute
	{
		public ProductUriAttribute(string uriSource)
		{
			if (uriSource == null)
			{
				throw new ArgumentNullException("uriSource");
			}

			UriSource = uriSource;

			Uri uri;
			if (Uri.TryCreate(uriSource, UriKind.Absolute, out uri))
			{
				Uri = uri;
			}
		}

		public Uri Uri
		{
			get;
			private set;
		}

		public string UriSource
		{
			get;
			private set;
		}
	}
}
