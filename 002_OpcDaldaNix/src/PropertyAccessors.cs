/*
 * Builds delegate-backed getters and setters for properties that are found by reflection, so
 * callers can read and write a property through plain Func and Action calls. Each factory method
 * checks its arguments with ArgumentGuard.Check and looks up the property by name and type T among
 * public and non-public members. It then takes the property's accessor methods, including
 * non-public ones, and passes each one that exists to DelegateFactory. Static properties, and
 * instance properties tied to one object, give a PropertyAccessor. CreateOwnerAccessor gives an
 * OwnerPropertyAccessor, whose delegates take the owner on each call.
 */
using System;
using System.Reflection;


internal static class PropertyAccessors
{
    /// <summary>
    /// Either delegate may be null when the property or one of its accessors is absent; calling Get
    /// or Set then invokes a null delegate and throws NullReferenceException.
    /// </summary>
    public struct PropertyAccessor<T0>
    {
        private readonly Func<T0> getter;
        private readonly Action<T0> setter;


        internal PropertyAccessor(Func<T0> getter, Action<T0> setter)
        {
            this.getter = getter;
            this.setter = setter;
        }

        public readonly Func<T0> GetGetter() => this.getter;
        /// <summary>
        /// True only when a getter exists and no setter does; if no property matched, both are null
        /// and this returns false.
        /// </summary>
        public bool IsReadOnly() => this.GetGetter() != null && this.GetSetter() == null;
        public readonly Action<T0> GetSetter() => this.setter;
        public T0 Get() => this.GetGetter()();
        public void Set(T0 value) => this.GetSetter()(value);
    }

    /// <summary>
    /// T0 is the owning object, passed on every Get and Set call, so one accessor can serve any
    /// instance of that type.
    /// </summary>
    public struct OwnerPropertyAccessor<T0, T1>
    {
        private readonly Func<T0, T1> getter;
        private readonly Action<T0, T1> setter;


        internal OwnerPropertyAccessor(Func<T0, T1> getter, Action<T0, T1> setter)
        {
            this.getter = getter;
            this.setter = setter;
        }

        public readonly Func<T0, T1> GetGetter() => this.getter;
        public bool IsReadOnly() => this.GetGetter() != null && this.GetSetter() == null;
        public readonly Action<T0, T1> GetSetter() => this.setter;
        public T1 Get(T0 owner) => this.GetGetter()(owner);
        public void Set(T0 owner, T1 value) => this.GetSetter()(owner, value);
    }

    public static PropertyAccessors.PropertyAccessor<T> CreateStaticAccessor<T>(Type type, string propertyName) {
        ArgumentGuard.Check(type, ResourceStringCache.Lookup(414884743), false);
        ArgumentGuard.Check(propertyName, ResourceStringCache.Lookup(414884581));
        var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty | BindingFlags.SetProperty;

        // Requires a property of type T with no index parameters (Type.EmptyTypes), so indexers
        // are not matched; when nothing matches, property is null and the null-conditional calls
        // leave both methods null.
        var property = type.GetProperty(propertyName, flags, null, typeof(T), Type.EmptyTypes, null);
        // Passing true also returns non-public accessor methods, so a private getter or setter is
        // still wrapped.
        var getMethod = property?.GetGetMethod(true);
        var setMethod = property?.GetSetMethod(true);
        Func<T> getter = null;
        Action<T> setter = null;
        if (getMethod != null) { getter = DelegateFactory.CreateDelegate<Func<T>>(getMethod); }
        if (setMethod != null) { setter = DelegateFactory.CreateDelegate<Action<T>>(setMethod); }
        return new PropertyAccessors.PropertyAccessor<T>(getter, setter);
    }

    public static PropertyAccessors.PropertyAccessor<T> CreateInstanceAccessor<T>(object instance, string propertyName) {
        ArgumentGuard.Check(instance, ResourceStringCache.Lookup(414792204), false);
        ArgumentGuard.Check(propertyName, ResourceStringCache.Lookup(414884581));
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty | BindingFlags.SetProperty;

        var property = instance.GetType().GetProperty(propertyName, flags, null, typeof(T), Type.EmptyTypes, null);
        var getMethod = property?.GetGetMethod(true);
        var setMethod = property?.GetSetMethod(true);
        Func<T> getter = null;
        Action<T> setter = null;
        // The instance is handed over with each method so that the resulting delegates fit Func<T>
        // and Action<T>, which take no owner argument.
        if (getMethod != null) { getter = DelegateFactory.CreateBoundDelegate<Func<T>>(instance, getMethod); }
        if (setMethod != null) { setter = DelegateFactory.CreateBoundDelegate<Action<T>>(instance, setMethod); }
        return new PropertyAccessors.PropertyAccessor<T>(getter, setter);
    }

    public static PropertyAccessors.OwnerPropertyAccessor<TOwner, T> CreateOwnerAccessor<TOwner, T>(string propertyName) {
        ArgumentGuard.Check(propertyName, ResourceStringCache.Lookup(414884581));
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty | BindingFlags.SetProperty;

        // The lookup uses the declared TOwner rather than any runtime subtype, and the delegate
        // types put TOwner first as the owner parameter.
        var property = typeof(TOwner).GetProperty(propertyName, flags, null, typeof(T), Type.EmptyTypes, null);
        var getMethod = property?.GetGetMethod(true);
        var setMethod = property?.GetSetMethod(true);
        Func<TOwner, T> getter = null;
        Action<TOwner, T> setter = null;
        if (getMethod != null) { getter = DelegateFactory.CreateDelegate<Func<TOwner, T>>(getMethod); }
        if (setMethod != null) { setter = DelegateFactory.CreateDelegate<Action<TOwner, T>>(setMethod); }
        return new PropertyAccessors.OwnerPropertyAccessor<TOwner, T>(getter, setter);
    }
}
