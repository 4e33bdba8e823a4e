/*
 * Holds the fixed English strings the UI shows, the short messages shown to the user, and a helper
 * that gives untitled items a placeholder title. The main window passes many of the UITexts
 * constants as labels when it records operations in the undo history, so renaming one also renames
 * the matching history entries. UITextHelper.GetTitle falls back to UITexts.Untitled, which ties
 * it to that constant.
 */
namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// 画面に表示する文字列です。
    /// </summary>
    public static class UITexts
    {
        /// <summary>
        /// Commands such as delete, duplicate, paste and create clip use these constants as history
        /// labels, and tool operations use them through GetLabel in the main window.
        /// </summary>
        public const string AddFrame = "Add Frame";
        public const string AddRegion = "Add Region";
        public const string AnimationClipList = "Clips";
        public const string Apply = "Apply";
        public const string BringForward = "Bring Forward";
        public const string CombineImages = "Combine Images";
        public const string CopyFrames = "Copy Frames";
        public const string Create = "Create";
        public const string CreateClip = "Create Clip";
        public const string CreateScreen = "Create Screen";
        public const string CreateSprite = "Create Sprite";
        public const string CropRegion = "Crop Region";
        public const string DeleteClip = "Delete Clip";
        public const string DeleteImage = "Delete Image";
        public const string DeletePalette = "Delete Palette";
        public const string DeleteScreen = "Delete Screen";
        public const string DeleteSprite = "Delete Sprite";
        public const string DeselectRegion = "Deselect Region";
        public const string DuplicateImage = "Duplicate Image";
        public const string DuplicateSprite = "Duplicate Sprite";
        public const string EditColor = "Edit Color";
        public const string Fill = "Fill";
        public const string FlipHorizontal = "Flip Horizontal";
        public const string FlipVertical = "Flip Vertical";
        public const string ImageList = "Images";
        public const string ImageProperties = "Image Properties";
        public const string ImportImageFiles = "Import Image Files";
        public const string IntersectRegion = "Intersect Region";
        public const string InvertRegion = "Invert Region";
        public const string Line = "Line";
        public const string MoveColor = "Move Color";
        public const string MoveFrames = "Move Frames";
        public const string MovePixels = "Move Pixels";
        public const string MoveSprites = "Move Sprites";
        public const string NewImage = "New Image";
        public const string NewProject = "New Project";
        public const string NewScreen = "New Screen";
        /// <summary>
        /// This is the label GetLabel in the main window returns for any tool operation code it
        /// does not map, so unmapped tool operations still get a history label.
        /// </summary>
        public const string None = "(none)";
        public const string PaletteList = "Palettes";
        public const string PasteImage = "Paste Image";
        public const string PasteSprites = "Paste Sprites";
        public const string Pencil = "Pencil";
        public const string PixelMove = "Pixel Move";
        public const string Rectangle = "Rectangle";
        public const string RegionFill = "Region Fill";
        public const string RegionRectangle = "Region Rectangle";
        public const string RemoveRegion = "Remove Region";
        public const string RemoveUnusedColors = "Remove Unused Colors";
        public const string RotateClockwise = "Rotate Clockwise";
        public const string RotateCounterclockwise = "Rotate Counterclockwise";
        public const string ScreenList = "Screens";
        public const string ScreenProperties = "Screen Properties";
        public const string ScreenSubView = "Sub View";
        public const string SendBackward = "Send Backward";
        public const string SetBackgroundColor = "Set Background Color";
        public const string SetClipSize = "Set Clip Size";
        public const string SetClipTitle = "Set Clip Title";
        public const string SetFrameDuration = "Set Frame Duration";
        public const string SetOpaqueBackground = "Set Opaque Background";
        public const string SetTransparentBackground = "Set Transparent Background";
        public const string SpritePicker = "Sprite Picker";
        /// <summary>
        /// Only GetTitle uses this placeholder here. Changing it changes how every item without a
        /// title is shown.
        /// </summary>
        public const string Untitled = "(untitled)";
        public const string UpdatePaletteProperties = "Update Palette Properties";
        public const string UpdateScreenProperties = "Update Screen Properties";
    }

    /// <summary>
    /// 利用者に知らせる文字列です。
    /// </summary>
    public static class MessageTexts
    {
        /// <summary>
        /// Unlike the other two messages, this one ends with a colon rather than a period.
        /// </summary>
        public const string CanNotImport = "These files can not be imported:";
        public const string CanNotNewColor = "no free color";
        public const string TooLargeToExport = "The picture is too large to export.";
    }

    /// <summary>
    /// 画面に表示する文字列を作ります。
    /// </summary>
    public static class UITextHelper
    {
        /// <summary>
        /// 項目に表示する題名を返します。題名のない項目には仮の題名を返します。
        /// </summary>
        public static string GetTitle(string title)
        {
            // Both null and "" fall back to the placeholder. A whitespace-only title such as " "
            // is not empty, so it is returned unchanged and shows as blank.
            return string.IsNullOrEmpty(title) ? UITexts.Untitled : title;
        }
    }
}
