/*
 * Builds a bindable list with one fresh EnumFieldEntry for each entry from EnumTypeCollection, in
 * that collection's order, each rebuilt from the source entry's GetValue result. Constructing it
 * for a non-enum type argument throws ArgumentException.
 */
using System;
using System.ComponentModel;

internal sealed class EnumBindingList<TEnum> : BindingList<EnumFieldEntry<TEnum>> where TEnum : new() {
    public EnumBindingList() {
        if (!typeof(TEnum).IsEnum) {
            throw new ArgumentException("The type '" + typeof(TEnum).Name + "' is not an enumeration type.");
        }

        foreach (EnumFieldEntry<TEnum> item in new EnumTypeCollection<TEnum>().GetEntries()) {
            EnumFieldEntry<TEnum> clone = CreateItem(item);
            if (clone != null) {
                Add(clone);
            }
        }
    }

    protected EnumFieldEntry<TEnum> CreateItem(EnumFieldEntry<TEnum> item) {
        return new EnumFieldEntry<TEnum>(item.GetValue());
    }
}
