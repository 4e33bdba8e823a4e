/*
 * Code-behind for a dialog that edits the KeyBindings set as its DataContext. Pressing a key in
 * the list assigns it to the selected binding, and for the punctuation keys the text input that
 * follows supplies the label shown. Buttons clear the selected binding, clear every binding, or
 * restore all of them from DefaultKeyBindings.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Input;
using PelneVan.Applications.Pxrite.Model;
using Microsoft.Win32;
using System;
using System.Windows.Resources;

#endregion

namespace PelneVan.Applications.Pxrite
{
    public partial class KeyBindingsWindow : Window
    {
        public KeyBindingsWindow()
        {
            InitializeComponent();
        }

        public KeyBindings DefaultKeyBindings { get; set; }

        private void keyBindingsListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any key pressed with Alt or Shift held is swallowed and never assigned.
            if ((Keyboard.Modifiers & ModifierKeys.Alt) > 0 ||
                (Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                e.Handled = true;
                return;
            }

            if (e.IsRepeat) return;
            switch (e.Key)
            {
            // Enter, the arrow keys and Ctrl keep their normal list behaviour and are not
            // assigned.
            case Key.Return: return;
            case Key.Left: return;
            case Key.Up: return;
            case Key.Right: return;
            case Key.Down: return;
            case Key.LeftCtrl: return;
            case Key.RightCtrl: return;
            default:
                var binding = keyBindingsListView.SelectedItem as KeyBinding;
                if (binding == null) return;
                // Keys that Convert does not support become None, so pressing such a key unbinds
                // the selected tool.
                binding.Key = KeyBindings.Convert(e.Key);
                break;
            }
        }

        private void keyBindingsListView_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var binding = keyBindingsListView.SelectedItem as KeyBinding;
            if (binding == null) return;
            // Only keys in the Oem1..Oem102 range take a label. KeyDown has already set Key and
            // cleared the old label, so the character typed on the current layout replaces the
            // enum name.
            if (KeyBindingKey.Oem1 > binding.Key || binding.Key > KeyBindingKey.Oem102) return;
            binding.KeyText = e.Text;
            e.Handled = true;
        }

        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            var binding = keyBindingsListView.SelectedItem as KeyBinding;
            if (binding == null) return;
            binding.Key = KeyBindingKey.None;
        }

        private void clearAllButton_Click(object sender, RoutedEventArgs e)
        {
            var keyBindings = this.DataContext as KeyBindings;
            if (keyBindings == null) return;
            foreach (var keyBinding in keyBindings.Items)
                keyBinding.Key = KeyBindingKey.None;
        }

        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            var keyBindings = this.DataContext as KeyBindings;
            if (keyBindings == null) return;
            // Does nothing unless both the bound set and the defaults are present.
            if (this.DefaultKeyBindings == null) return;
            keyBindings.Reset(this.DefaultKeyBindings);
        }
    }
}
