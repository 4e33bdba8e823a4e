/*
 * Holds the set of key-to-tool bindings, loads and saves them as CSV, and tracks whether they
 * changed since the last load or save. Bindings live in a collection keyed by tool code, so each
 * tool has at most one binding and later additions for the same tool are ignored. Every added
 * binding is subscribed to, so editing any one of them sets Modified and raises a change of Items;
 * ClearItems unsubscribes before removing. Reset and Append copy from another instance, and
 * Convert narrows WPF keys to the keys a binding can hold.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.IO;
using PelneVan.Core;

#endregion

namespace PelneVan.Applications.Pxrite
{
    public class KeyBindings : INotifyPropertyChanged
    {
        private KeyBindingCollection items;

        public KeyBindings()
        {
            this.items = new KeyBindingCollection();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<KeyBinding> Items
        {
            // Returns a snapshot array, so a caller enumerating it is unaffected by later clears
            // or additions.
            get { return this.items.ToArray(); }
        }

        public bool Modified { get; private set; }

        public static KeyBindingKey Convert(Key value)
        {
            // Digits and letters are mapped by offset, relying on both enums keeping these ranges
            // in the same order: Key.D5 is five past Key.D0 and gives KeyBindingKey.D0 + 5.
            if (Key.D0 <= value && value <= Key.D9)
                return (KeyBindingKey)((int)KeyBindingKey.D0 + ((int)value - (int)Key.D0));
            if (Key.A <= value && value <= Key.Z)
                return (KeyBindingKey)((int)KeyBindingKey.A + ((int)value - (int)Key.A));
            switch (value)
            {
            case Key.Oem1: return KeyBindingKey.Oem1;
            case Key.OemPlus: return KeyBindingKey.OemPlus;
            case Key.OemComma: return KeyBindingKey.OemComma;
            case Key.OemMinus: return KeyBindingKey.OemMinus;
            case Key.OemPeriod: return KeyBindingKey.OemPeriod;
            case Key.Oem2: return KeyBindingKey.Oem2;
            case Key.Oem3: return KeyBindingKey.Oem3;
            case Key.Oem4: return KeyBindingKey.Oem4;
            case Key.Oem5: return KeyBindingKey.Oem5;
            case Key.Oem6: return KeyBindingKey.Oem6;
            case Key.Oem7: return KeyBindingKey.Oem7;
            case Key.Oem8: return KeyBindingKey.Oem8;
            case Key.Oem102: return KeyBindingKey.Oem102;
            // Any other key, such as a function or arrow key, maps to None, which leaves a binding
            // unbound.
            default: return KeyBindingKey.None;
            }
        }

        public ToolCode GetToolCode(KeyBindingKey key)
        {
            // If several bindings share the key, the first in collection order wins; no match
            // gives ToolCode.Unspecified.
            var item = items.FirstOrDefault(x => x.Key == key);
            if (item == null) return ToolCode.Unspecified;
            return item.ToolCode;
        }

        public void Append(KeyBindings source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // Tools already present keep their current binding, because AddItem skips tool codes
            // it already holds.
            foreach (var item in source.items)
            {
                AddItem(item.ToolCode,
                    item.Key,
                    item.KeyText);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Items"));
        }

        public void Reset(KeyBindings source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // Clearing first lets every tool in source replace the current binding, unlike Append.
            ClearItems();
            foreach (var item in source.items)
            {
                AddItem(item.ToolCode,
                    item.Key,
                    item.KeyText);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Items"));
        }

        public void Load(TextReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            ClearItems();

            var r = new CsvReader(reader);
            // The first row is the header that Save writes, so it is read and discarded.
            r.Read();
            while (r.Read())
            {
                var row = r.GetRow();
                // Rows with fewer than three fields are skipped, and any extra fields are ignored.
                if (row.Length >= 3)
                {
                    var toolCode = Serializer.DecodeEnum<ToolCode>(row[0]);
                    var key = Serializer.DecodeEnum<KeyBindingKey>(row[1]);
                    var keyText = row[2];
                    AddItem(toolCode, key, keyText);
                }
            }

            // ClearItems and AddItem both set Modified, so it is reset here to mark the freshly
            // loaded state as unchanged.
            this.Modified = false;
            OnPropertyChanged(new PropertyChangedEventArgs("Items"));
        }

        public void Save(TextWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            var w = new CsvWriter(writer);
            w.WriteField("tool");
            w.WriteField("key");
            w.WriteField("key-text");
            w.WriteRowEnd();

            foreach (var item in items)
            {
                w.WriteField(Serializer.Encode(item.ToolCode));
                w.WriteField(Serializer.Encode(item.Key));
                // This writes KeyText's computed value, so a digit, or a key without custom text,
                // is saved as the digit or the enum name and comes back from Load as custom text.
                w.WriteField(item.KeyText);
                w.WriteRowEnd();
            }

            this.Modified = false;
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, e);
        }

        private sealed class KeyBindingCollection : KeyedCollection<ToolCode, KeyBinding>
        {
            protected override ToolCode GetKeyForItem(KeyBinding item)
            {
                return item.ToolCode;
            }
        }

        private void ClearItems()
        {
            // Unsubscribing keeps removed bindings from marking this set modified if anything
            // still edits them.
            foreach (var item in items)
                item.PropertyChanged -= Item_PropertyChanged;
            items.Clear();
            this.Modified = true;
        }

        private void AddItem(ToolCode toolCode, KeyBindingKey key, string keyText)
        {
            if (items.Contains(toolCode))
                return;
            // KeyText is set in the initializer, before the handler below is attached, so setting
            // it raises no Items change here.
            var item = new KeyBinding(toolCode, key)
            {
                KeyText = keyText
            };
            item.PropertyChanged += Item_PropertyChanged;
            items.Add(item);
            this.Modified = true;
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Modified = true;
            OnPropertyChanged(new PropertyChangedEventArgs("Items"));
        }
    }
}
