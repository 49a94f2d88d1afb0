/*
 * Holds validation errors as key/error pairs in a list exposed as Items, which subclasses may
 * replace. Errors arrive through Add or CheckLength, and IsValid is true while the list is empty.
 * Assign copies each pair into another IValidationDictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELTARIX.Library
{
    public class ValidationDictionary : IValidationDictionary
    {
        public IList<ValidationItem> Items { get; protected set; }

        public ValidationDictionary()
        {
            Items = new List<ValidationItem>();
        }

        public void Add(string key, string error)
        {
            Items.Add(new ValidationItem(key, error));
        }

        public ValidationItem Get(int i)
        {
            return Items[i];
        }

        public void CheckLength(long id, string attributeName, string attributeValue, int maxLength)
        {
            if (string.IsNullOrEmpty(attributeValue))
                return;

            // The attribute name becomes the key and is not repeated in the text. For 12 chars
            // against maxLength 10 with id 5, the error is "To long: 12/10 - id: 5".
            if (attributeValue.Length > maxLength)
                this.Add(attributeName, "To long: " + attributeValue.Length.ToString() + "/" + maxLength.ToString() + " - id: " + id);
        }

        public void Assign(IValidationDictionary dictionary)
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                dictionary.Add(this.Items[i].Key, this.Items[i].Error);
            }
        }

        public int Count()
        {
            return Items.Count();
        }

        public bool IsValid
        {
            get { return Items.Count == 0; }
        }

        public void Clear()
        {
            Items.Clear();
        }

        public override string ToString()
        {
            // Items whose Error is null or empty are left out. Each remaining "Key: Error" text is
            // passed to Strings.strCombine with "<br>" as the separator.
            string full = ""; for (int i = 0; i < this.Items.Count; i++) { if (!string.IsNullOrEmpty(this.Items.ElementAt(i).Error) ){full = Strings.strCombine(full, this.Items[i].Key + ": " + this.Items[i].Error, "<br>"); } }

            return full;
        }
    }
}
