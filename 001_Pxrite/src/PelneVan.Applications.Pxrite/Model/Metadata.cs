/*
 * Holds a document's identifier, timestamps, title and an optional string key/value map with
 * ordinal keys. The map is created only by the first Set. A title change raises TitleChanged only
 * when the new value differs ordinally from the old one. Equals compares Uuid, CreationTime, title
 * and map contents, but ignores ModificationTime. CreateCopy gives the copy its own dictionary, so
 * later Set calls on either object do not affect the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelneVan.Core;

namespace PelneVan.Applications.Pxrite.Model
{
	public class Metadata : ICloneableEntity<Metadata>
	{
		#region Fields

		private String title;
		private Dictionary<String, String> map;

		#endregion

		#region Constructors

		public Metadata()
		{
			TitleChanged = new Subject<NotifyArgs>();
		}

		#endregion

		#region Properties

		public Guid Uuid { get; set; }

		public DateTime? CreationTime { get; set; }

		public DateTime? ModificationTime { get; set; }

		public IEnumerable<String> Keys
		{
			get
			{
				// The map stays null until the first Set, so a fresh instance reports no keys.
				if (map == null)
					return new String[0];

				var keys = map.Keys.ToList();
				// Sorting ordinally gives callers a stable, culture-independent key order.
				keys.Sort(StringComparer.Ordinal);

				return keys;
			}
		}

		public String Title
		{
			get { return title; }
			set
			{
				if (String.Equals(value, title, StringComparison.Ordinal))
					return;

				title = value;
				TitleChanged.Notify(this, NotifyArgs.Empty);
			}
		}

		public Subject<NotifyArgs> TitleChanged { get; private set; }

		#endregion

		#region Methods

		public static Boolean Equals(Metadata a, Metadata b)
		{
			Int32 result;

			// When the helper settles the comparison from the references alone, its result
			// decides. Otherwise both objects are compared field by field.
			if (ComparisonHelper.CompareReferences(a, b, out result))
				return result == 0;

			if (a.Uuid != b.Uuid)
				return false;

			if (a.CreationTime != b.CreationTime)
				return false;

			if (!String.Equals(a.title, b.title, StringComparison.Ordinal))
				return false;

			// A null map counts as zero entries, so an unset map and an empty one compare equal.
			var aCount = (a.map != null) ? a.map.Count : 0;
			var bCount = (b.map != null) ? b.map.Count : 0;

			if (aCount != bCount)
				return false;

			// Once the counts match, finding every key of a in b with an ordinally equal value
			// shows that the two maps hold the same pairs.
			if (a.map != null && b.map != null)
				foreach (var pair in a.map)
					if (!b.map.ContainsKey(pair.Key) || !String.Equals(b.map[pair.Key], pair.Value, StringComparison.Ordinal))
						return false;

			return true;
		}

		public Metadata CreateCopy()
		{
			var newItem = new Metadata
			{
				Uuid = Uuid,
				CreationTime = CreationTime,
				ModificationTime = ModificationTime,
				Title = Title
			};

			if (map != null)
			{
				newItem.map = new Dictionary<String, String>(StringComparer.Ordinal);

				foreach (var pair in map)
					newItem.map.Add(pair.Key, pair.Value);
			}

			return newItem;
		}

		public String Get(String key)
		{
			if (map == null)
				return null;

			String result;
			// A missing key returns null, the same as when no map exists, so a stored null value
			// cannot be told apart from an absent key.
			map.TryGetValue(key, out result);

			return result;
		}

		public void Set(String key, String value)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			if (key.Length == 0)
				throw new ArgumentException("Value must be a non-empty string.", "key");

			if (map == null)
				map = new Dictionary<String, String>(StringComparer.Ordinal);

			// Null values are accepted; only the key is validated.
			if (map.ContainsKey(key))
				map[key] = value;
			else
				map.Add(key, value);
		}

		#endregion
	}
}
