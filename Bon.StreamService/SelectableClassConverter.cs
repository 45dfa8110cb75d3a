/*
 * Support for design-time property editing. SelectableValueConverter offers the sorted, distinct
 * elements of a collection type T as suggested values for a string property while still allowing
 * free text. SelectableDictionaryEditor lets an IDictionary be edited as a list of
 * SelectableNameValueBase-derived items: GetItems copies each entry into a new T sorted by name,
 * and SetItems clears the dictionary and writes the edited list back, so that list becomes the
 * dictionary's entire contents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;

namespace Bon
{
    abstract class SelectableNameValueBase
    {
        #region Members
        string name_;
        string value_ = string.Empty;
        #endregion


        #region Constructor
        protected SelectableNameValueBase()
        {
            // GetType returns the most derived type, so a subclass named Foo starts with the name
            // "NewFoo".
            name_ = string.Format("New{0}", GetType().Name);
        }
        #endregion


        #region Properties
        public virtual string Name
        {
            get { return name_; }
            set { name_ = value; }
        }

        public virtual string Value
        {
            get { return value_; }
            set { value_ = value; }
        }
        #endregion
    }

    sealed class SelectableValueConverter<T>
        : StringConverter
        where T : ICollection, new()
    {
        #region Static Methods
        /// <summary>
        /// Filled once per closed generic type by the static constructor and shared by every
        /// converter instance.
        /// </summary>
        static readonly ICollection defaults_;
        static SelectableValueConverter()
        {
            SortedList list = new SortedList();
            // For a reference type default(T) is null, so a fresh T is enumerated; for a value
            // type its default value is enumerated directly.
            foreach (object val in default(T) == null ?
                new T() :
                default(T))
            {
                // Keying a SortedList by the element both sorts and removes duplicates, because
                // assigning an existing key overwrites it: elements "b", "a", "b" give the keys
                // "a", "b".
                list[val] = val;
            }
            defaults_ = list.Keys;
        }
        #endregion


        #region Converter Members
        public override bool GetStandardValuesSupported(
            ITypeDescriptorContext context)
        {
 	        return true;
        }

        public override bool GetStandardValuesExclusive(
            ITypeDescriptorContext context)
        {
 	        // Returning false makes the listed values suggestions only; any typed string is
 	        // accepted.
 	        return false;
        }

        public override TypeConverter.StandardValuesCollection
            GetStandardValues(
            ITypeDescriptorContext context)
        {
 	        return new StandardValuesCollection(defaults_);
        }
        #endregion
    }

    sealed class SelectableDictionaryEditor<T>
        : CollectionEditor
        where T : SelectableNameValueBase, new()
    {
        public SelectableDictionaryEditor(Type type)
            : base(type)
        {
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(T);
        }

        protected override object CreateInstance(Type itemType)
        {
            return new T();
        }

        protected override object[] GetItems(object editValue)
        {
            // A null value opens the editor with no items.
            if (editValue == null)
                return new object[0];

            IDictionary collection = editValue as IDictionary;
            if (collection == null)
                throw new ArgumentNullException("editValue");

            SortedList<string, T> items = new SortedList<string, T>();
            foreach (DictionaryEntry entry in collection)
            {
                T obj = new T();
                obj.Name = entry.Key.ToString();
                obj.Value = entry.Value.ToString();

                // Items are ordered by Name; if two keys produce the same string, Add throws, and
                // a null entry value throws at ToString.
                items.Add(obj.Name, obj);
            }
            return new List<T>(items.Values).ToArray();
        }

        protected override object SetItems(object editValue, object[] value)
        {
            IDictionary collection = editValue as IDictionary;
            if (collection == null)
                throw new ArgumentNullException("editValue");

            // Clearing first makes items deleted in the editor disappear; if an Add fails partway
            // through, the dictionary keeps only the items added before the failure.
            collection.Clear();
            foreach (T item in value)
                collection.Add(item.Name, item.Value);
            // The same dictionary instance is returned, now holding the edited contents.
            return collection;
        }
    }
}
