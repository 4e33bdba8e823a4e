namespace PelneVan.Applications.Pxrite.Model {
    using System;
    using System.Collections.Generic;
    using PelneVan.Media;

    /// <summary>
    /// Provides methods to find all contiguous pixels that are the same as selected pixel.
    /// </summary>
    public static class FloodFill {
        /// <summary>
        /// A filled horizontal run X1..X2 on row Y, plus the run it was found from.
        /// </summary>
        private struct Line {
            public int X1;
            public int X2;
            public int Y;

            // data used to prevent scanning of current row...
            public int ParentX1;
            public int ParentX2;
            public int ParentY;
        }

        /// <summary>
        /// Finds all contiguous pixels the same color as specified point.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <param name="point">The point.</param>
        /// <returns>Found points or null if the point has not been selected.</returns>
        public static Region Draw(Bitmap bitmap, Vector2I point) {
            // default(Region) is null, so no region limits the fill.
            return FloodFill.Draw(bitmap, default(Region), point);
        }

        /// <summary>
        /// Finds all contiguous pixels the same color as specified point.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <param name="region">The region that limits found points (may be null).</param>
        /// <param name="point">The point.</param>
        /// <returns>Found points or null if the point has not been selected.</returns>
        public static Region Draw(Bitmap bitmap, Region region, Vector2I point) {
            if (bitmap == null) {
                throw new ArgumentNullException("bitmap");
            }

            var size = bitmap.Size;
            var bounds = new Rect2I(size);
            if (!bounds.Contains(point)) {
                // A point outside the bitmap gives null, not an empty region.
                return null;
            }

            var result = new Region(size);
            var lines = new Queue<Line>();

            // Only pixels with exactly this palette index join the fill.
            int colorIndex = bitmap.GetPixel(point);
            int maxX = size.X - 1;
            int maxY = size.Y - 1;


            // The result check makes each pixel join once, which is what ends the fill.
            Predicate<Vector2I> isSeed = p => (!result.Contains(p) && (bitmap.GetPixel(p) == colorIndex) && ((region == null) || region.Contains(p)));
            // Grows a run left and right from p, queues it, and returns the first x past its right
            // end. Example: p.X = 5 with seeds at 3..7 queues run 3..7 and returns 8. A non-seed
            // returns p.X, so the caller steps by one.
            Func<Vector2I, Line, int> drawLine = (p, parent) => {
                if (isSeed(p)) {
                    result.Add(p);
                } else {
                    // just skip:
                    return p.X;
                }

                int px1 = p.X - 1;
                for (; px1 >= 0; px1--) {
                    var p1 = new Vector2I(px1, p.Y);
                    if (!isSeed(p1))
                        break;
                    result.Add(p1);
                }
                int px2 = p.X + 1;
                for (; px2 <= maxX; px2++) {
                    var p2 = new Vector2I(px2, p.Y);
                    if (!isSeed(p2))
                        break;
                    result.Add(p2);
                }

                lines.Enqueue(new Line {
                    X1 = px1 + 1, X2 = px2 - 1, Y = p.Y,
                    ParentX1 = parent.X1, ParentX2 = parent.X2, ParentY = parent.Y
                });

                return px2;
            };
            drawLine(point, new Line {
                X1 = point.X, X2 = point.Y, Y = point.Y,
                ParentX1 = point.X, ParentX2 = point.Y, ParentY = point.Y
            });

            // The start pixel matches its own color, so an empty queue means the region excluded
            // it.
            if (lines.Count == 0) {
                return null;
            }

            Action<Line, int> draw = (line, nextY) => {
                for (int x = line.X1; x <= line.X2; x++) {
                    // prevent drawing the same line twice:
                    if ((nextY == line.ParentY) && ((line.ParentX1 <= x) && (x <= line.ParentX2))) {
                        // The loop's x++ then lands one past the parent span.
                        x = line.ParentX2;
                        continue;
                    }

                    x = drawLine(new Vector2I(x, nextY), line);
                }
            };

            // A queue instead of recursion keeps deep fills off the call stack. Each run scans the
            // row above and the row below.
            while (lines.Count > 0) {
                var line = lines.Dequeue();

                var y1 = line.Y - 1;
                if (y1 >= 0) {
                    draw(line, y1);
                }

                var y2 = line.Y + 1;
                if (y2 <= maxY) {
                    draw(line, y2);
                }
            }

            return result;
        }
    }
}
