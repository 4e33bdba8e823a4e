namespace PelneVan.Applications.Pxrite.Model {
    using System;
    using PelneVan.Operations;

    /// <summary>Set of methods that affect <see cref="Image">Image</see> object.</summary>
    public static class ImageOperations {
        /// <summary>
        /// Flips image by specified <see cref="FlipMode">FlipMode</see>.
        /// </summary>
        /// <param name="image">The image to flip.</param>
        /// <param name="mode">The flip mode.</param>
        /// <param name="now">The date when image has been flipped.</param>
        /// <returns>Undoable operation or null if operation could not be created.</returns>
        public static UndoableOperation Flip(Image image, FlipMode mode, DateTime now) {
            if (image == null) {
                // Returns null instead of throwing, so callers must check the result.
                return null; // image has not been specified.
            }

            // A flip is its own inverse, so the same action serves both execute and undo.
            Action flip = () => {
                // The region is optional. When present, it is transformed together with the bitmap
                // so the selection stays over the same pixels.
                if (image.Region != null) {
                    image.Region.Flip(mode);
                }
                image.Bitmap.Flip(mode);
            };

            // Bundling the transform with the modification-time update means one undo reverts
            // both.
            var operation = new MacroOperation() { Time = now };
            operation.Append(new UndoableOperation() {
                ExecuteMethod = () => flip(),
                UndoMethod = () => flip()
            });

            operation.Append(MetadataOperations.SetModificationTime(image.Info, now));
            return operation;
        }

        /// <summary>
        /// Rotates image by specified <see cref="ImageRotateMode">ImageRotateMode</see>.
        /// </summary>
        /// <param name="image">The image to rotate.</param>
        /// <param name="mode">The rotate mode.</param>
        /// <param name="now">The date when image has been rotated.</param>
        /// <returns>Undoable operation or null if operation could not be created.</returns>
        public static UndoableOperation Rotate(Image image, ImageRotateMode mode, DateTime now) {
            if (image == null) {
                return null; // image has not been specified.
            }

            bool ccw = (mode == ImageRotateMode.Counterclockwise);
            // Counterclockwise is undone by Clockwise; every other mode is undone by
            // Counterclockwise.
            var undoMode = ((ccw) ? ImageRotateMode.Clockwise : ImageRotateMode.Counterclockwise);

            // The closure reads image.Region at execution time, not when the operation is created.
            Action<ImageRotateMode> rotate = (m) => {
                if (image.Region != null) {
                    image.Region.Rotate(m);
                }
                image.Bitmap.Rotate(m);
            };

            var operation = new MacroOperation() { Time = now };
            operation.Append(new UndoableOperation() {
                ExecuteMethod = () => rotate(mode),
                UndoMethod = () => rotate(undoMode)
            });

            operation.Append(MetadataOperations.SetModificationTime(image.Info, now));
            return operation;
        }
    }
}
