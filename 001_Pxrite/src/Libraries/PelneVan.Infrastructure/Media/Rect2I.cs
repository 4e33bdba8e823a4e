using System;

namespace PelneVan.Media {
	/// <summary>
	/// Location may take any value, but size is never negative: every constructor, setter and
	/// SetVertices clamps a negative width or height to 0. For points, the right and bottom edges
	/// are exclusive.
	/// </summary>
	public struct Rect2I: IEquatable<Rect2I> {
		/// <summary>
		/// Represents an instance of the <see cref="Rect2I"/> structure with its members uninitialized.
		/// </summary>
		public static readonly Rect2I Zero = default(Rect2I);

		private Vector2I location;
		private Vector2I size;

		/// <summary>
		/// Initializes a new instance of the <see cref="Rect2I"/> struct.
		/// </summary>
		/// <param name="sizeX">The width of the rectangle.</param>
		/// <param name="sizeY">The height of the rectangle.</param>
		public Rect2I(int sizeX, int sizeY) {
			// Negative sizes become 0 rather than throwing, so Rect2I(-3, 5) has width 0 and
			// counts as IsEmpty.
			ClampSizeValue(ref sizeX);
			ClampSizeValue(ref sizeY);

			this.location = Vector2I.Zero;
			this.size = new Vector2I(sizeX, sizeY);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rect2I"/> struct.
		/// </summary>
		/// <param name="size">The size of the rectangle.</param>
		public Rect2I(Vector2I size) {
			ClampSize(ref size);

			this.location = Vector2I.Zero;
			this.size = size;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rect2I"/> struct.
		/// </summary>
		/// <param name="locationX">The x-coordinate of the rectangle's location.</param>
		/// <param name="locationY">The y-coordinate of the rectangle's location.</param>
		/// <param name="sizeX">The width of the rectangle.</param>
		/// <param name="sizeY">The height of the rectangle.</param>
		public Rect2I(int locationX, int locationY, int sizeX, int sizeY) {
			ClampSizeValue(ref sizeX);
			ClampSizeValue(ref sizeY);

			this.location = new Vector2I(locationX, locationY);
			this.size = new Vector2I(sizeX, sizeY);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rect2I"/> struct.
		/// </summary>
		/// <param name="locationX">The x-coordinate of the rectangle's location.</param>
		/// <param name="locationY">The y-coordinate of the rectangle's location.</param>
		/// <param name="size">The size of the rectangle.</param>
		public Rect2I(int locationX, int locationY, Vector2I size) {
			ClampSize(ref size);

			this.location = new Vector2I(locationX, locationY);
			this.size = size;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rect2I"/> struct.
		/// </summary>
		/// <param name="location">The location of the rectangle.</param>
		/// <param name="sizeX">The width of the rectangle.</param>
		/// <param name="sizeY">The height of the rectangle.</param>
		public Rect2I(Vector2I location, int sizeX, int sizeY) {
			ClampSizeValue(ref sizeX);
			ClampSizeValue(ref sizeY);

			this.location = location;
			this.size = new Vector2I(sizeX, sizeY);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rect2I"/> struct.
		/// </summary>
		/// <param name="location">The location of the rectangle.</param>
		/// <param name="size">The size of the rectangle.</param>
		public Rect2I(Vector2I location, Vector2I size) {
			ClampSize(ref size);

			this.location = location;
			this.size = size;
		}

		/// <summary>
		/// Gets the x-coordinate of the first vertex.
		/// </summary>
		/// <value>The X1 value.</value>
		public int X1 {
			get {
				return location.X;
			}
			set {
				// Moving X1 keeps the width, so X2 moves with it.
				location.X = value;
			}
		}

		/// <summary>
		/// Gets the y-coordinate of the first vertex.
		/// </summary>
		/// <value>The Y1 value.</value>
		public int Y1 {
			get {
				return location.Y;
			}
			set {
				location.Y = value;
			}
		}

		/// <summary>
		/// Gets the x-coordinate of the second vertex.
		/// </summary>
		/// <value>The X2 value.</value>
		public int X2 {
			get {
				// Size is never negative here, so this guard only applies to zero width, where X2
				// equals X1.
				return size.X <= 0 ? location.X : location.X + size.X;
			}
		}

		/// <summary>
		/// Gets the y-coordinate of the second vertex.
		/// </summary>
		/// <value>The Y2 value.</value>
		public int Y2 {
			get {
				return size.Y <= 0 ? location.Y : location.Y + size.Y;
			}
		}

		/// <summary>
		/// Gets or sets the location of the rectangle.
		/// </summary>
		/// <value>The location.</value>
		public Vector2I Location {
			get {
				return location;
			}
			set {
				location = value;
			}
		}

		/// <summary>
		/// Gets or sets the size of the rectangle.
		/// </summary>
		/// <value>The size.</value>
		public Vector2I Size {
			get {
				return size;
			}
			set {
				ClampSize(ref value);
				size = value;
			}
		}


		/// <summary>
		/// Gets or sets the width of the rectangle.
		/// </summary>
		/// <value>The width of the rectangle.</value>
		/// <remarks>
		/// If the supplied value is less then 0 the width is set to 0.
		/// </remarks>
		public int SizeX {
			get {
				return size.X;
			}
			set {
				ClampSizeValue(ref value);
				size.X = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of the rectangle.
		/// </summary>
		/// <value>The height of the rectangle.</value>
		/// <remarks>
		/// If the supplied value is less then 0 the height is set to 0.
		/// </remarks>
		public int SizeY {
			get {
				return size.Y;
			}
			set {
				ClampSizeValue(ref value);
				size.Y = value;
			}
		}

		/// <summary>
		/// Gets the bottom right corner of the rectangle.
		/// </summary>
		/// <returns>The bottom right corner of the rectangle.</returns>
		public Vector2I BottomRight {
			get {
				return new Vector2I (X2, Y2);
			}
		}

		/// <summary>
		/// Gets the value of <c>true</c> if <see cref="Location"/> and <see cref="Size"/> is <see cref="Vector2I.Zero"/>;
		/// otherwise <c>false</c>.
		/// </summary>
		public bool IsZero {
			get {
				// IsZero also requires the location to be at the origin. A zero-size rectangle
				// elsewhere is IsEmpty but not IsZero.
				return location.IsZero && size.IsZero;
			}
		}

		/// <summary>
		/// Gets the value of <c>true</c> if width or height of current structure is zero; otherwise <c>false</c>.
		/// </summary>
		public bool IsEmpty {
			get {
				return this.size.X == 0 || size.Y == 0;
			}
		}

		/// <summary>
		/// Compares two rectangles for equality.
		/// </summary>
		/// <param name="lhs">Left-hand side.</param> 
		/// <param name="rhs">Right-hand side.</param>
		/// <returns>The result of the operator.</returns>
		public static bool operator==(Rect2I lhs, Rect2I rhs) {
			// Location and size are compared exactly, so two empty rectangles at different
			// locations are unequal.
			return lhs.location == rhs.location && lhs.size == rhs.size;
		}

		/// <summary>
		/// Compares two rectangles for inequality.
		/// </summary>
		/// <param name="lhs">Left-hand side.</param> 
		/// <param name="rhs">Right-hand side.</param>
		/// <returns>The result of the operator.</returns>
		public static bool operator!=(Rect2I lhs, Rect2I rhs) {
			return !(lhs == rhs);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="Rect2I"/> from specified vertices.
		/// </summary>
		/// <param name="x1">The X1 value.</param>
		/// <param name="y1">The Y1 value.</param>
		/// <param name="x2">The X2 value.</param>
		/// <param name="y2">The Y2 value.</param>
		/// <returns>A new instance of the <see cref="Rect2I"/> value.</returns>
		public static Rect2I FromVertices (int x1, int y1, int x2, int y2) {
			Rect2I rect = Zero;
			// If x2 is less than x1, the width becomes 0 and x1 stays as the location; the
			// vertices are not swapped. Example: FromVertices(1, 2, 4, 6) gives location (1, 2)
			// and size (3, 4).
			rect.SetVertices(x1, y1, x2, y2);
			return rect;
		}

		/// <summary>
		/// Creates the bounds of rectangle by having specified points of the first and second vertexes.
		/// </summary>
		/// <param name="point1">The point of the first vertex</param>
		/// <param name="point2">The point of the second vertex</param>
		/// <returns>A new instance of the <see cref="Rect2I"/> struct with position and size.</returns>
		public static Rect2I CreateBounds(Vector2I point1, Vector2I point2) {
			// Ordering the corners first keeps SetVertices from clamping the size to zero when
			// point2 lies before point1.
			Vector2I vertex1 = Vector2I.Min(point1, point2);
			Vector2I vertex2 = Vector2I.Max(point1, point2);

			return FromVertices(vertex1.X, vertex1.Y, vertex2.X, vertex2.Y);
		}

		/// <summary>
		/// Gets the intersection of two rectangles. That's mean the part is shared by both rectangles, represented as seprate rectangle.
		/// </summary>
		/// <param name="value1">The value one.</param>
		/// <param name="value2">The value two.</param>
		/// <returns>The part shared by both rectangles, or an empty rectangle if they do not intersect.</returns>
		public static Rect2I CreateIntersection(Rect2I value1, Rect2I value2) {
			// value1 is a copy, so the caller's rectangle is left unchanged. The same holds for
			// CreateUnion and the static Resize.
			value1.IntersectRef(ref value2);
			return value1;
		}

		/// <summary>
		/// Gets the union of current and other rectangles. That's mean the part of value2 will be incorporated into value1.
		/// </summary>
		/// <param name="value1">The value one.</param>
		/// <param name="value2">The value two.</param>
		/// <returns>The smallest rectangle containing both rectangles.</returns>
		public static Rect2I CreateUnion(Rect2I value1, Rect2I value2) {
			value1.UnionRef(ref value2);
			return value1;
		}
		
		/// <summary>
		/// Returns a second <see cref="Rect2I"/> which is bigger than the first <see cref="Rect2I"/> by a specified number of units.
		/// </summary>
		/// <param name="source">
		/// The <b>Rect2I</b> to base the new rectangle on.
		/// </param>
		/// <param name="delta">
		/// Value to increase the rectangle.Can be negative to have rect2 smaller than rect1 by a specified number of units.
		/// </param>
		/// <returns>
		/// The new <b>Rect2I</b> structure which it increased or decreased of the value of <paramref name="delta"/> particular.
		/// </returns>
		public static Rect2I Resize(Rect2I source, int delta) {
			source.Resize(delta);
			return source;
		}

		/// <summary>
		/// Indicates whether this instance and a specified object are equal.
		/// </summary>
		/// <param name="obj">The object to compare with the current instance.</param>
		/// <returns>
		/// Value of <c>true</c> if <paramref name="obj"/> and this instance have the same value ans size; otherwise <c>false</c>.
		/// </returns>
		public override bool Equals(object obj) {
			return obj is Rect2I && (Rect2I)obj == this;
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns>
		/// A 32-bit signed integer hash code.
		/// </returns>
		public override int GetHashCode() {
			return location.GetHashCode() ^ size.GetHashCode();
		}

		/// <summary>
		/// Returns a string representation of this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String">String</see> containing location and size of the rectangle.
		/// </returns>
		public override string ToString() {
			return string.Format(null, "{{{0}, {1}, {2}, {3}}}", location.X, location.Y, size.X, size.Y);
		}

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns>
		/// Value of <c>true</c> if the current object is equal to the <paramref name="other"/> parameter; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(Rect2I other) {
			return other == this;
		}

		/// <summary>
		/// Determines whether the supplied point lies within this rectangle.
		/// </summary>
		/// <param name="value">The point to compare against this instance.</param>
		/// <returns>
		/// <c>true</c> if the supplied point lies within this instance; otherwise <c>false</c>.	
		/// </returns>
		public bool Contains(Vector2I value) {
			return ContainsRef(ref value);
		}

		/// <summary>
		/// Determines whether the supplied point lies within this rectangle.
		/// </summary>
		/// <param name="value">The point to compare against this instance.</param>
		/// <returns>
		///  <c>true</c> if the supplied point lies within this instance; otherwise <c>false</c>.		
		/// </returns>
		public bool ContainsRef(ref Vector2I value) {
			// Half-open test: the left and top edges are inside, while X2 and Y2 are outside. A
			// rectangle with zero width or height therefore contains no point.
			return this.location.X <= value.X
			&& this.location.Y <= value.Y
			&& value.X < this.X2
			&& value.Y < this.Y2;
		}

		/// <summary>
		/// Determines whether the supplied rectangle lies within this rectangle.
		/// </summary>
		/// <param name="value">The rectangle to compare against this instance.</param>
		/// <returns>
		/// <c>true</c> if the supplied rectangle lies completelly within this instance; otherwise <c>false</c>.
		/// </returns>
		public bool Contains(Rect2I value) {
			return ContainsRef(ref value);
		}

		/// <summary>
		/// Determines whether the supplied rectangle lies within this rectangle.
		/// </summary>
		/// <param name="value">The rectangle to compare against this instance.</param>
		/// <returns>
		/// <c>true</c> if the supplied rectangle lies completelly within this instance; otherwise <c>false</c>.
		/// </returns>
		public bool ContainsRef(ref Rect2I value) {
			// Unlike the point test, X2 and Y2 are compared with <=, so a rectangle contains
			// itself.
			return this.location.X <= value.location.X
			&& this.location.Y <= value.location.Y
			&& value.X2 <= this.X2
			&& value.Y2 <= this.Y2;
		}

		/// <summary>
		/// Determines whether this instance intersects with the supplied rectangle.
		/// </summary>
		/// <param name="value">The rectangle to compare against this instance.</param>
		/// <returns>Value of <c>true</c> if the supplied rectangle intersects with this instance; otherwise <c>false</c>.</returns>
		public bool Intersects(Rect2I value) {
			return IntersectsRef(ref value);
		}

		/// <summary>
		/// Determines whether this instance intersects with the supplied rectangle.
		/// </summary>
		/// <param name="value">The rectangle to compare against this instance.</param>
		/// <returns>Value of <c>true</c> if the supplied rectangle intersects with this instance; otherwise <c>false</c>.</returns>
		public bool IntersectsRef(ref Rect2I value) {
			// The comparisons are strict, so rectangles that only share an edge do not intersect.
			// For example, {0, 0, 2, 2} and {2, 0, 2, 2} fail because 2 < 2 is false.
			return this.location.X < value.X2
			&& this.location.Y < value.Y2
			&& value.location.X < this.X2
			&& value.location.Y < this.Y2;
		}

		/// <summary>
		/// Gets a value representing an intersection between this instance and a supplied rectangle.
		/// </summary>
		/// <param name="value">The rectangle to compare against this instance.</param>
		public void Intersect(Rect2I value) {
			// Like Union and Resize, this mutates the struct. Called on a readonly field such as
			// Zero, or on a value returned from a property, it changes only a temporary copy.
			IntersectRef(ref value);
		}

		/// <summary>
		/// Gets a value representing an intersection between this instance and a supplied rectangle.
		/// </summary>
		/// <param name="value">The rectangle to compare against this instance.</param>
		public void IntersectRef(ref Rect2I value) {
			if (IntersectsRef(ref value))
				this.SetVertices(
					Math.Max(this.location.X, value.location.X),
					Math.Max(this.location.Y, value.location.Y),
					Math.Min(this.X2, value.X2),
					Math.Min(this.Y2, value.Y2));
			else {
				// With no overlap the whole rectangle is reset, location included, so the result
				// is IsZero and not merely IsEmpty.
				this.location.X = 0;
				this.location.Y = 0;
				this.size.X = 0;
				this.size.Y = 0;
			}
		}

		/// <summary>
		/// Gets a value representing a union with supplied rectangle.
		/// </summary>
		/// <param name="value">The rectangle to compare against this instance.</param>
		public void Union(Rect2I value) {
			UnionRef(ref value);
		}

		/// <summary>
		/// Gets a value representing a union with supplied rectangle.
		/// </summary>
		/// <param name="value">The rectangle to compare against this instance.</param>
		public void UnionRef(ref Rect2I value) {
			// Empty rectangles are not skipped: uniting with Zero stretches the result to include
			// (0, 0).
			this.SetVertices(
				Math.Min(this.location.X, value.location.X),
				Math.Min(this.location.Y, value.location.Y),
				Math.Max(this.X2, value.X2),
				Math.Max(this.Y2, value.Y2));
		}

		/// <summary>
		/// Apples the specified size units to this instance.
		/// </summary>
		/// <param name="delta">
		/// Value to increase the rectangle.Can be negative to have baseRect smaller then
		/// returning value rect2 by specified number of units.
		/// </param>
		/// <seealso cref="Resize(Rect2I, int)"/>
		public void Resize(int delta) {
			// Location moves back by delta and size grows by twice delta, which keeps the centre.
			// Example: {5, 5, 4, 4} with delta 1 becomes {4, 4, 6, 6}. With delta -3 the location
			// becomes (8, 8), and the size of -2 clamps to 0.
			this.location.X -= delta;
			this.location.Y -= delta;
			
			this.size.X += delta * 2;
			this.size.Y += delta * 2;
			ClampSize(ref this.size);
		}

		/// <summary>
		/// Clamps the value of size to positive range by setting 0 as default value for negative \ invalid input argument.
		/// </summary>
		/// <param name="value">The value to be clamped.</param>
		private static void ClampSizeValue(ref int value) {
			if (value < 0)
				value = 0;
		}

		/// <summary>
		/// Clamps the value of size to positive range by setting 0 as default value for negative \ invalid input argument.
		/// </summary>
		/// <param name="value">The vector to clamp.</param>
		private static void ClampSize(ref Vector2I value) {
			if (value.X < 0)
				value.X = 0;

			if (value.Y < 0)
				value.Y = 0;
		}

		private void SetVertices(int x1, int y1, int x2, int y2) {
			// A negative span means x2 lies before x1. The span is clamped to 0, and x1 is still
			// stored as the location.
			int x = x2 - x1;
			ClampSizeValue(ref x);

			int y = y2 - y1;
			ClampSizeValue(ref y);

			this.location.X = x1;
			this.location.Y = y1;
			this.size.X = x;
			this.size.Y = y;
		}
	}
}
