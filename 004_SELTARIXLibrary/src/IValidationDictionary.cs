/*
 * Declares a collection of key and error pairs with indexed access, length checks, copying from
 * another dictionary and an IsValid flag.
 */
using System;




namespace SELTARIX.Library
{
    public interface IValidationDictionary
    {
        void Add(String key, String error);
        void CheckLength(long id, string attributeName, string attributeValue, int maxLength);
        ValidationItem Get(int i);
        void Assign(IValidationDictionary dictionary);
        int Count();
        bool IsValid { get; }
        void Clear();
        string ToString();
    }
}
