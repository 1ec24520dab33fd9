/*
 * Registers or unregisters event types with OpcEvent and data types with OpcData, taken from
 * assemblies or type lists, and recurses into nested types. The static constructor hooks the SDK
 * callback EncodingProcessorExtensions.Failed. It routes decoder failures to DecodingFailed and
 * encoder failures to EncodingFailed through the internal Raise methods, which build disposable
 * event args for each failure. RegisterDynamicTypes scans the current AppDomain's non-system
 * assemblies once, when OpcAutomatism enables dynamic registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix
{
    public static class OpcTypes
    {
        /// <summary>
        /// Marks that the dynamic scan has finished; volatile so every thread reads its current
        /// value.
        /// </summary>
        private static volatile bool automatismEncoded;

        static OpcTypes()
        {
            // The runtime runs this constructor before the first access to any OpcTypes member, so
            // the hook is in place from then on.
            Opc.Ua.EncodingProcessorExtensions.Failed = failure =>
            {
                // The first tuple item gives the direction, decoder or encoder, and a failure from
                // any other source is dropped. Items two to seven map in order to encoding, field
                // name, field type, data and both type ids. The eighth item carries the type,
                // instance, message and exception.
                if (failure.Item1 is Opc.Ua.IDecoder decoder)
                {
                    OpcTypes.RaiseDecodingFailed(decoder, (OpcEncodingType)failure.Item2, failure.Item3, failure.Item4, failure.Item5, (OpcNodeId)failure.Item6, (OpcNodeId)failure.Item7, failure.Item8.type, failure.Item8.instance, failure.Item8.message, failure.Item8.exception);
                }
                else if (failure.Item1 is Opc.Ua.IEncoder encoder)
                {
                    OpcTypes.RaiseEncodingFailed(encoder, (OpcEncodingType)failure.Item2, failure.Item3, failure.Item4, failure.Item5, (OpcNodeId)failure.Item6, (OpcNodeId)failure.Item7, failure.Item8.type, failure.Item8.instance, failure.Item8.message, failure.Item8.exception);
                }
            };
        }

        public static event OpcTypeDecodingFailedEventHandler DecodingFailed;

        public static event OpcTypeEncodingFailedEventHandler EncodingFailed;

        public static void Register(System.Reflection.Assembly assembly)
        {
            ArgumentValidator.AssertArgument(assembly, nameof(assembly));

            var types = AssemblyTypeLister.ListTypes(assembly);

            OpcTypes.Register(types);
        }

        public static void Register(IEnumerable<Type> types)
        {
            ArgumentValidator.AssertArgument(types, nameof(types));

            // A type may match both checks and is then registered in both registries. Its nested
            // types go through a recursive call, so nesting at any depth is covered; null entries
            // are skipped.
            foreach (var t in types)
            {
                if (t != null)
                {
                    if (OpcEvent.IsEventType(t))
                    {
                        OpcEvent.RegisterEventType(t);
                    }

                    if (OpcData.IsRegistrableType(t))
                    {
                        OpcData.RegisterType(t);
                    }

                    OpcTypes.Register(TypeNameHelper.GetNestedTypesSafe(t));
                }
            }
        }

        public static void Register(Type type, params Type[] types)
        {
            ArgumentValidator.AssertArgument(type, nameof(type));
            ArgumentValidator.AssertArgument(types, nameof(types));

            // The first type is placed before the rest, so Register(a, b, c) handles a, then b,
            // then c through the enumerable overload.
            OpcTypes.Register(new[] { type }.Concat(types));
        }

        public static void Unregister(System.Reflection.Assembly assembly)
        {
            ArgumentValidator.AssertArgument(assembly, nameof(assembly));

            var types = AssemblyTypeLister.ListTypes(assembly);

            OpcTypes.Unregister(types);
        }

        public static void Unregister(IEnumerable<Type> types)
        {
            ArgumentValidator.AssertArgument(types, nameof(types));

            foreach (var t in types)
            {
                if (t != null)
                {
                    if (OpcEvent.IsEventType(t))
                    {
                        OpcEvent.UnregisterEventType(t);
                    }

                    if (OpcData.IsRegistrableType(t))
                    {
                        OpcData.UnregisterEncodeableType(t);
                    }

                    OpcTypes.Unregister(TypeNameHelper.GetNestedTypesSafe(t));
                }
            }
        }

        public static void Unregister(Type type, params Type[] types)
        {
            ArgumentValidator.AssertArgument(type, nameof(type));
            ArgumentValidator.AssertArgument(types, nameof(types));

            OpcTypes.Unregister(new[] { type }.Concat(types));
        }

        internal static void RaiseDecodingFailed(Opc.Ua.IDecoder decoder, OpcEncodingType encoding, string fieldName, Type fieldType, object data, OpcNodeId typeId, OpcNodeId typeIdAbsolute, Type type, object instance, string message, Exception exception)
        {
            // Reads the event once into a local so the null check and the call see the same
            // delegate; with no subscriber, no event args are built.
            var handler = OpcTypes.DecodingFailed;

            if (handler != null)
            {
                // The args are disposed when the handlers return, which closes any stream they
                // obtained through GetStream, so handlers must not keep that stream.
                using (var e = new OpcTypeDecodingFailedEventArgs(decoder, encoding, fieldName, fieldType, data, typeId, typeIdAbsolute, type, instance, message, exception))
                {
                    handler(null, e);
                }
            }
        }

        internal static void RaiseEncodingFailed(Opc.Ua.IEncoder encoder, OpcEncodingType encoding, string fieldName, Type fieldType, object data, OpcNodeId typeId, OpcNodeId typeIdAbsolute, Type type, object instance, string message, Exception exception)
        {
            var handler = OpcTypes.EncodingFailed;

            if (handler != null)
            {
                using (var e = new OpcTypeEncodingFailedEventArgs(encoder, encoding, fieldName, fieldType, data, typeId, typeIdAbsolute, type, instance, message, exception))
                {
                    handler(null, e);
                }
            }
        }

        internal static void RegisterDynamicTypes()
        {
            if (!OpcTypes.automatismEncoded && OpcAutomatism.UseDynamicTypeRegistration)
            {
                var currentDomain = AppDomain.CurrentDomain;
                var assemblies = AssemblyScanner.GetNonSystemAssemblies(currentDomain);

                foreach (var a in assemblies)
                {
                    OpcTypes.Register(a);
                }

                // Set only after every assembly has registered; an exception midway leaves it
                // false, so the next call scans again.
                OpcTypes.automatismEncoded = true;
            }
        }
    }
}
