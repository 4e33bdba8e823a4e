/*
 * A WPF user control that shows text and swaps in a text box for editing. A left mouse-up enters
 * edit mode when ClickToEdit is on. Return, Escape or losing focus leaves it. Each change of
 * IsEditing runs the callback, which sets the text box's visibility and focus. When leaving edit
 * mode, the callback pushes the text box's binding to its source, so Escape first reloads the text
 * box from the source to drop what was typed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PelneVan.Wpf
{
    public partial class EditableTextControl
    {
        public EditableTextControl()
        {
            InitializeComponent();
            // Click editing starts enabled; with it off, edit mode is entered only by setting
            // IsEditing.
            ClickToEdit = true;
        }

        public bool ClickToEdit { get; set; }

        public static readonly DependencyProperty IsEditingProperty =
        DependencyProperty.Register("IsEditing", typeof(bool), typeof(EditableTextControl), new PropertyMetadata(false,
            (d, e) =>
            {
                var editableTextControl = ((EditableTextControl)d);
                var isEditing = (bool)e.NewValue;

                // WPF calls this only when the value actually changes, so a second false (for
                // example LostFocus after Return) does not update the source again.
                if (!isEditing)
                {
                    // update the bindingsource before we hide the text
                    var bindingExpression = editableTextControl.textBox.GetBindingExpression(TextBox.TextProperty);
                    if (bindingExpression != null)
                        bindingExpression.UpdateSource();
                }

                editableTextControl.textBox.Visibility = isEditing ? Visibility.Visible : Visibility.Collapsed;

                // Focus comes after the visibility change, since a collapsed element cannot take
                // keyboard focus.
                if (isEditing)
                    editableTextControl.textBox.Focus();              
            }));

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public static readonly DependencyProperty DisplayTextProperty =
            DependencyProperty.Register("DisplayText", typeof(string), typeof(EditableTextControl),
                                        new PropertyMetadata(string.Empty));

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public static readonly DependencyProperty EditingTextProperty =
            DependencyProperty.Register("EditingText", typeof(string), typeof(EditableTextControl),
                                        new PropertyMetadata(string.Empty));

        public string EditingText
        {
            get { return (string)GetValue(EditingTextProperty); }
            set { SetValue(EditingTextProperty, value); }
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!ClickToEdit) return;
            // Right and middle clicks are ignored.
            if (e.ChangedButton != MouseButton.Left) return;

            IsEditing = true;
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Return commits: the callback writes the text back before hiding the box.
                    IsEditing = false;
                    break;
                case Key.Escape:
                    // discard the edit before leaving edit mode updates the binding source
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                    IsEditing = false;
                    break;
            }
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clicking away commits the edit the same way Return does.
            IsEditing = false;
        }
    }
}
