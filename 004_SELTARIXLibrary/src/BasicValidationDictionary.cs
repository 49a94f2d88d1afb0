/*
 * Collects validation errors as key/error pairs in an ordered list that allows repeated keys.
 * Entries come from Add or CheckLength, and IsValid reports an empty list. Entries can be read by
 * index, copied into another IValidationDictionary or joined into one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELTARIX.Library
{
    public class BasicValidationDictionary : IValidationDictionary
    {
        List<ValidationItem> _list;

        public BasicValidationDictionary()
        {
            _list = new List<ValidationItem>();
        }

        public void Add(string key, string error)
        {
            _list.Add(new ValidationItem(key, error));
        }

        public override string ToString()
        {
            // Builds one "Key: Error" text per entry in insertion order and passes each to
            // Strings.strCombine with " --- " as the separator.
            string full = ""; for (int i = 0; i < this.Count(); i++) { full = Strings.strCombine(full, this.Get(i).Key + ": " + this.Get(i).Error, " --- "); }

            return full;
        }

        public void Clear()
        {
            _list.Clear();
        }

        public ValidationItem Get(int i)
        {
            return _list[i];
        }

        public int Count()
        {
            return _list.Count();
        }

        /// <summary>
        /// Null or empty values always pass. Suppose the name is "Title", the value has 12
        /// characters, maxLength is 10 and id is 5: this adds the error "Title to long: 12/10 - id:
        /// 5" under the key "Title".
        /// </summary>
        public void CheckLength(long id, string attributeName, string attributeValue, int maxLength)
        {
            if (string.IsNullOrEmpty(attributeValue))
                return;

            if (attributeValue.Length > maxLength)
                Add(attributeName, attributeName + " to long: " + attributeValue.Length.ToString() + "/" + maxLength.ToString() + " - id: " + id);
        }

        public void Assign(IValidationDictionary dictionary)
        {
            for (int i = 0; i < this.Count(); i++)
            {
                dictionary.Add(this.Get(i).Key, this.Get(i).Error);
            }
        }

        public bool IsValid
        {
            get { return _list.Count == 0; }
        }
    }
}
