using System;
using System.Reflection;

/// <summary>
/// Identitfies an enumeration field with its custom name.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
internal sealed class EnumLabelAttribute : Attribute
{
   readonly string _name;

   /// <summary>
   /// Initializes an instance of the <see cref="EnumLabelAttribute"/> class.
   /// </summary>
   /// <param name="name">
   /// Name of enumeration.
   /// </param>
   public EnumLabelAttribute(string name)
   {
      _name = name;
   }

   /// <summary>
   /// Gets the enumeration field's custom name.
   /// </summary>
   public string GetLabel()
   {
      return _name;
   }
}

/// <summary>
/// Provides an enumeration field with additional methods and properties.
/// </summary>
internal sealed class EnumOption<T> where T : new()
{
   FieldInfo _field;
   String _name;
   T _value;

   /// <summary>
   /// Initializes an instance of the <see cref="EnumOption{T}"/> class.
   /// </summary>
   /// <param name="field">
   /// The field to expose.
   /// </param>
   protected internal EnumOption(FieldInfo field)
   {
      ArgumentGuard.NotNull(field, "field", false);

      // setup the enum field
      if (!typeof(T).IsEnum)
      {
         throw new ArgumentException("Target type must be enum");
      }

      _field = field;
      // Enum values are read from static fields, so the instance passed to GetValue is ignored;
      // for an enum it is the zero value.
      _value = (T)field.GetValue(Activator.CreateInstance<T>());

      // attempt to locate name through EnumLabelAttribute
      EnumLabelAttribute nameAttribute = field.GetCustomAttribute<EnumLabelAttribute>();
      if (nameAttribute != null)
      {
         // A blank or whitespace-only label trims to null here, so the field name below is used
         // instead.
         _name = StringExtensions.TrimToNull(nameAttribute.GetLabel());
      }

      // Name is never null: without a usable label it falls back to the declared field name.
      _name = _name ?? (field.Name);
   }

   /// <summary>
   /// Gets the associated field info.
   /// </summary>
   public FieldInfo GetFieldInfo()
   {
      return _field;
   }

   /// <summary>
   /// Gets the full enumeration name including the typename.
   /// </summary>
   public string FullName
   {
      get
      {
         // Uses the resolved Name, so a labelled field gives e.g. "Mode.Fast Run" rather than
         // "Mode.Fast".
         return typeof(T).Name + "." + Name;
      }
   }

   /// <summary>
   /// Gets the enumeration name.
   /// </summary>
   public string Name
   {
      get { return _name; }
   }

   /// <summary>
   /// Gets the enumeration value.
   /// </summary>
   public T Value
   {
      get { return _value; }
   }

   /// <summary>
   /// Gets the enumeration for the specified value.
   /// </summary>
   /// <param name="value">
   /// Value to find.
   /// </param>
   /// <returns>
   /// An <see cref="EnumOption{T}"/> instance for the target <paramref name="value"/>; 
   /// otherwise <b>null</b>.
   /// </returns>
   public static EnumOption<T> FromValue(T value)
   {
      if (!typeof(T).IsEnum)
      {
         throw new ArgumentException("Invalid type '" + typeof(T).Name + "' target must be enum.");
      }

      // GetFields also returns the instance field value__, whose type is the underlying integer
      // type, not the enum.
      foreach (FieldInfo field in typeof(T).GetFields())
      {
         // Skipping non-enum fields leaves only the declared members, so value__ is never
         // compared.
         if (!field.FieldType.IsEnum)
         {
            continue;
         }

         T currentValue = (T)field.GetValue(Activator.CreateInstance<T>());
         // When several members share one value, the first declared member wins.
         if (Object.Equals(currentValue, value))
         {
            return new EnumOption<T>(field);
         }
      }

      // A value with no declared member, such as an unnamed flag combination, gives null.
      return null;
   }
}
