/*
 * Pairs an integer with display text for selection lists; ToString returns the text for display.
 */
namespace PelneVan.Applications.Pxrite.ViewModel
{
    public class IntItem
    {
        /// <summary>
        /// Text stays null with this constructor, so ToString returns null.
        /// </summary>
        public IntItem(int value)
        {
            this.Value = value;
        }

        public IntItem(int value, string text)
        {
            this.Value = value;
            this.Text = text;
        }

        public int Value { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
