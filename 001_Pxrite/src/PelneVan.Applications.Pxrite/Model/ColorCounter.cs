/*
 * Keeps a usage count per palette index, filled from pixel data such as Bitmap.CountColors passes
 * in, so callers can ask whether a colour is in use.
 */
using System;
using System.Collections.Generic;

namespace PelneVan.Applications.Pxrite.Model {
public class ColorCounter {
	public ColorCounter() {
		counts = new ushort[ColorPalette.ColorCount];
	}

	public bool Contains(byte index) {
		return (counts[index] > 0);
	}

	public int GetCount(byte index) {
		return this.counts[index];
	}

	public void Clear() {
		Array.Clear(counts, 0, counts.Length);
	}

	/// <summary>
	/// Counts stop at 65535 rather than wrapping to zero.
	/// </summary>
	public void Increment(byte index) {
		if (this.counts[index] < ushort.MaxValue) {
			this.counts[index]++;
		}
	}

	public void Increment(IEnumerable<byte> indices) {
		if (indices == null) {
			return;
		}
		foreach (var i in indices) {
			Increment(i);
		}
	}

	private readonly ushort[] counts;
}
}
