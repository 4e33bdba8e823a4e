using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace PelneVan.Core
{
	public class AppInfo
	{
		static AppInfo()
		{
			BaseName = string.Empty;
			Version = new Version();
			Title = string.Empty;
			Caption = string.Empty;
			Copyright = string.Empty;
			UniqueName = string.Empty;

			var assembly = Assembly.GetEntryAssembly();
			if (assembly == null)
			{
				return;
			}

			var assemblyName = assembly?.GetName();
			var baseName = assemblyName.Name;
			UniqueName = baseName;

			BaseName = baseName;
			Version = assemblyName.Version;

			var attributes = assembly.GetCustomAttributes(false).OfType<Attribute>().ToList();

			var assemblyTitle = attributes.OfType<AssemblyTitleAttribute>().FirstOrDefault();
			if (assemblyTitle != null)
			{
				Title = assemblyTitle.Title;
			}
			Caption = Title + " " + Version;

			var assemblyCopyright = attributes.OfType<AssemblyCopyrightAttribute>().FirstOrDefault();
			if (assemblyCopyright != null)
			{
				Copyright = assemblyCopyright.Copyright;
			}

			var comVisibleGuid = attributes.OfType<GuidAttribute>().FirstOrDefault();
			if (comVisibleGuid != null)
			{
				// With a GuidAttribute the name becomes BaseName, an underscore and the GUID text;
				// otherwise it is BaseName alone.
				UniqueName = BaseName + "_" + comVisibleGuid.Value;
			}

			var productDate = attributes.OfType<ProductDateAttribute>().FirstOrDefault();
			// A date text that failed to parse leaves Date at default(DateTime), which is treated
			// as absent, so ProductDate stays null.
			if (productDate != null && productDate.Date != default(DateTime))
			{
				ProductDate = productDate.Date;
			}

			var productUri = attributes.OfType<ProductUriAttribute>().FirstOrDefault();
			if (productUri != null)
			{
				ProductUri = productUri.Uri;
			}
		}

		public static string BaseName
		{
			get;
			private set;
		}

		public static Version Version
		{
			get;
			private set;
		}

		public static string Title
		{
			get;
			private set;
		}

		public static string Caption
		{
			get;
			private set;
		}

		public static string Copyright
		{
			get;
			private set;
		}

		public static string UniqueName
		{
			get;
			private set;
		}

		public static DateTime? ProductDate
		{
			get;
			private set;
		}

		public static Uri ProductUri
		{
			get;
			private set;
		}
	}
}
