/*
 * A WPF user control that edits a width and height through two up-down fields and a combo box of
 * preset sizes. Setting Value copies its width and height, truncated to int, into the up-down
 * fields. Editing either field, or picking a preset, writes a new Value back. The preset list is
 * rebuilt whenever SizePreset or LastValue changes. Writes to the child controls run inside
 * uiLock.Up, and each change handler returns early while uiLock.IsUp is set, so these writes don't
 * feed back into Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using PelneVan.Applications.Pxrite.ViewModel;
using PelneVan.Core;

namespace PelneVan.Applications.Pxrite
{
    public partial class SizeControl : System.Windows.Controls.UserControl
    {
        #region private readonly Counter uiLock;

        /// <summary>
        /// Shared by the Value callback, UpdateSizeList and all three change handlers.
        /// </summary>
        private readonly Counter uiLock = new Counter();

        #endregion

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(System.Windows.Size),
            typeof(SizeControl),
            new UIPropertyMetadata(System.Windows.Size.Empty, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e) {
                var control = d as SizeControl;
                var value = (System.Windows.Size)e.NewValue;
                // Setting the up-down values raises their ValueChanged handlers, which skip their
                // work while the lock is up. The int casts truncate, so a width of 640.7 shows as
                // 640 while Value keeps 640.7.
                control.uiLock.Up(delegate () {
                    control.wUpDown.Value = (int)value.Width;
                    control.hUpDown.Value = (int)value.Height;
                });
            })
        );

        public SizeControl()
        {
            InitializeComponent();
        }

        public System.Windows.Size Value
        {
            get { return (System.Windows.Size)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty LastValueProperty = DependencyProperty.Register(
            "LastValue",
            typeof(System.Windows.Size),
            typeof(SizeControl),
            new UIPropertyMetadata(
                System.Windows.Size.Empty,
                delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    var control = d as SizeControl;
                    // Rebuilds from the current SizePreset so that the "*" entry follows the new
                    // LastValue.
                    control.UpdateSizeList(control.SizePreset);
                }
            )
        );

        public System.Windows.Size LastValue
        {
            get { return (System.Windows.Size)GetValue(LastValueProperty); }
            set { SetValue(LastValueProperty, value); }
        }

        public static readonly DependencyProperty SizePresetProperty = DependencyProperty.Register(
            "SizePreset",
            typeof(IEnumerable<SizeItem>),
            typeof(SizeControl),
            new UIPropertyMetadata(
                null,
                delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    var control = d as SizeControl;
                    control.UpdateSizeList(e.NewValue as IEnumerable<SizeItem>);
                }
            )
        );

        public IEnumerable<SizeItem> SizePreset
        {
            get { return (IEnumerable<SizeItem>)GetValue(SizePresetProperty); }
            set { SetValue(SizePresetProperty, value); }
        }

        private void UpdateSizeList(IEnumerable<SizeItem> value)
        {
            var items = new List<SizeItem>();
            var lastSize = LastValue;
            // Size.Empty, the default, has negative-infinity sides and fails this test, as does
            // any size with a zero side, so only a strictly positive last size gets the "*" entry.
            if (0 < lastSize.Width && 0 < lastSize.Height) {
                items.Add(new SizeItem(lastSize, "*"));
            }
            if (value != null) {
                // Null preset entries are dropped.
                items.AddRange(value.Where(item => item != null));
            }
            uiLock.Up(
                delegate() {
                    var size = Value;
                    sizePresetComboBox.ItemsSource = items;
                    // An existing selection is kept. Otherwise the entry equal to Value is chosen,
                    // and FindIndex gives -1 when none matches, which leaves nothing selected.
                    if (sizePresetComboBox.SelectedIndex < 0) {
                        sizePresetComboBox.SelectedIndex = items.FindIndex(x => x.Value == size);
                    }
                }
            );
        }

        private void wUpDown_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (uiLock.IsUp) { return; }
            // e.NewValue is unboxed as int. The kept height is clamped to zero, so typing 300
            // while Value is Size.Empty gives Size(300, 0).
            Value = new System.Windows.Size(Math.Max(0, (int)e.NewValue), Math.Max(0, Value.Height));
        }

        private void hUpDown_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (uiLock.IsUp) { return; }
            // Mirrors the width handler: the new height is clamped at zero and the current width
            // is kept.
            Value = new System.Windows.Size(Math.Max(0, Value.Width), Math.Max(0, (int)e.NewValue));
        }

        private void sizePresetComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (uiLock.IsUp) { return; }
            var item = sizePresetComboBox.SelectedItem as SizeItem;
            // A cleared selection, or an item that is not a SizeItem, leaves Value unchanged.
            if (item != null) {
                Value = item.Value;
            }
        }
    }
}
