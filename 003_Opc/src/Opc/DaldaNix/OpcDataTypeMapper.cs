/*
 * Converts values between a fixed pair of CLR types in both directions: Convert goes from source
 * to target and ConvertBack from target to source. The public Convert and ConvertBack act as
 * gatekeepers. They return any value whose runtime type is not exactly the expected one unchanged,
 * supply a default for null where they can, and only then hand off to the abstract ConvertCore or
 * ConvertBackCore. Two nested implementations come from the factory methods: one relies on
 * IConvertible.ToType, the other calls a pair of delegates supplied by the caller.
 */
using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("DataTypeMapper<{SourceType} <-> {TargetType}>")]
    public abstract class OpcDataTypeMapper : IOpcDataTypeMapper
    {
        /// <summary>
        /// When either SourceType or TargetType returns null, both Convert and ConvertBack return
        /// their input untouched.
        /// </summary>
        public abstract Type SourceType { get; }

        public abstract Type TargetType { get; }

        protected OpcDataTypeMapper()
        {
        }

        /// <summary>
        /// Builds a mapper whose conversions go through IConvertible.ToType, so any pair the
        /// runtime types support works, for example int 42 to string "42". An unsupported pair
        /// throws from ToType when a value is converted, not here.
        /// </summary>
        public static OpcDataTypeMapper Convertible<TSource, TTarget>()
           where TSource : IConvertible
           where TTarget : IConvertible
        {
            return new ConvertibleMapper<TSource, TTarget>();
        }

        /// <summary>
        /// Both delegates are required and checked here, so a mapper that converts only one way can
        /// never be built.
        /// </summary>
        public static OpcDataTypeMapper Delegate<TSource, TTarget>(
            Func<TSource, IFormatProvider, TTarget> convert,
            Func<TTarget, IFormatProvider, TSource> convertBack)
        {
            OpcValidate.NotNull(convert, nameof(convert));
            OpcValidate.NotNull(convertBack, nameof(convertBack));

            return new DelegateMapper<TSource, TTarget>(convert, convertBack);
        }

        public object Convert(object source, IFormatProvider provider)
        {
            Type sourceType = this.SourceType;
            if (sourceType == null)
            {
                return source;
            }

            Type targetType = this.TargetType;
            if (targetType == null)
            {
                return source;
            }

            // A null source for a value-type target becomes a new default instance only when
            // reflection reports a public parameterless constructor; otherwise null is returned as
            // is. For a reference-type target, null is passed on to ConvertCore.
            if (source == null)
            {
                if (targetType.IsValueType)
                {
                    if (targetType.GetConstructor(Type.EmptyTypes) == null)
                    {
                        return source;
                    }

                    return Activator.CreateInstance(targetType);
                }

                return this.ConvertCore(source, provider);
            }

            // The match is on the exact runtime type, so subclasses and other numeric types are
            // not converted: with an int-to-string mapper, a boxed long 5 comes back as the same
            // long.
            if (source.GetType() == sourceType)
            {
                return this.ConvertCore(source, provider);
            }

            return source;
        }

        public object ConvertBack(object target, IFormatProvider provider)
        {
            Type targetType = this.TargetType;
            if (targetType == null)
            {
                return target;
            }

            Type sourceType = this.SourceType;
            if (sourceType == null)
            {
                return target;
            }

            // Mirrors Convert with the roles swapped: a null target is defaulted against the
            // source type, and only an exact TargetType match reaches ConvertBackCore.
            if (target == null)
            {
                if (sourceType.IsValueType)
                {
                    if (sourceType.GetConstructor(Type.EmptyTypes) == null)
                    {
                        return target;
                    }

                    return Activator.CreateInstance(sourceType);
                }

                return this.ConvertBackCore(target, provider);
            }

            if (target.GetType() == targetType)
            {
                return this.ConvertBackCore(target, provider);
            }

            return target;
        }

        /// <summary>
        /// Implementations receive either null or a value whose runtime type equals SourceType.
        /// </summary>
        protected abstract object ConvertCore(object source, IFormatProvider provider);

        protected abstract object ConvertBackCore(object target, IFormatProvider provider);

        private class ConvertibleMapper<TSource, TTarget> : OpcDataTypeMapper
            where TSource : IConvertible
            where TTarget : IConvertible
        {
            public ConvertibleMapper()
            {
            }

            public override Type SourceType => typeof(TSource);

            public override Type TargetType => typeof(TTarget);

            /// <summary>
            /// A null source fails the pattern test and is returned as null.
            /// </summary>
            protected override object ConvertCore(object source, IFormatProvider provider)
            {
                if (source is TSource convSource)
                {
                    return convSource.ToType(typeof(TTarget), provider);
                }

                return source;
            }

            protected override object ConvertBackCore(object target, IFormatProvider provider)
            {
                if (target is TTarget convTarget)
                {
                    return convTarget.ToType(typeof(TSource), provider);
                }

                return target;
            }
        }

        /// <summary>
        /// Wraps the two delegates given to Delegate; the format provider from Convert or
        /// ConvertBack is passed straight through to them.
        /// </summary>
        private class DelegateMapper<TSource, TTarget> : OpcDataTypeMapper
        {
            private readonly Func<TSource, IFormatProvider, TTarget> convert;
            private readonly Func<TTarget, IFormatProvider, TSource> convertBack;

            public DelegateMapper(
                Func<TSource, IFormatProvider, TTarget> convert,
                Func<TTarget, IFormatProvider, TSource> convertBack)
            {
                this.convert = convert;
                this.convertBack = convertBack;
            }

            public override Type SourceType => typeof(TSource);

            public override Type TargetType => typeof(TTarget);

            protected override object ConvertCore(object source, IFormatProvider provider)
            {
                if (source is TSource convSource)
                {
                    return this.convert(convSource, provider);
                }

                return source;
            }

            protected override object ConvertBackCore(object target, IFormatProvider provider)
            {
                if (target is TTarget convTarget)
                {
                    return this.convertBack(convTarget, provider);
                }

                return target;
            }
        }
    }
}
