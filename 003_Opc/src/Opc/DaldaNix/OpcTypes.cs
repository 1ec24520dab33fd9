/*
 * Registers and unregisters CLR types with the OpcEvent and OpcData registries, and republishes
 * OPC UA stack encoder and decoder failures as static events. The static constructor installs the
 * failure hook, so it is in place once any OpcTypes member is first used. The assembly and params
 * overloads all funnel into one sequence walker that also recurses into nested types.
 * RegisterLoadedAssemblies feeds it the non-system assemblies of the current domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Opc.DaldaNix
{
    public static class OpcTypes
    {
        /// <summary>
        /// Set only after every assembly in one pass has been registered without throwing, so a
        /// pass that throws is retried on the next call. Being volatile, the update is visible to
        /// other threads.
        /// </summary>
        static volatile bool autoRegisterCompleted;

        static OpcTypes()
        {
            // The stack reports each failure as one tuple. Item1 is the encoder or decoder, and
            // Items 2 to 7 plus the four Rest items map in order onto the handler arguments. A
            // source that is both a decoder and an encoder is reported as a decoding failure; a
            // source that is neither is dropped.
            Opc.Ua.EncodingProcessorExtensions.Failed = (failure) =>
            {
                if (failure.Item1 is Opc.Ua.IDecoder decoder)
                {
                    RaiseDecodingFailed(decoder, (OpcEncodingType)failure.Item2, failure.Item3, failure.Item4, failure.Item5, (OpcNodeId)failure.Item6, (OpcNodeId)failure.Item7, failure.Rest.Item1, failure.Rest.Item2, failure.Rest.Item3, failure.Rest.Item4);
                }
                else if (failure.Item1 is Opc.Ua.IEncoder encoder)
                {
                    RaiseEncodingFailed(encoder, (OpcEncodingType)failure.Item2, failure.Item3, failure.Item4, failure.Item5, (OpcNodeId)failure.Item6, (OpcNodeId)failure.Item7, failure.Rest.Item1, failure.Rest.Item2, failure.Rest.Item3, failure.Rest.Item4);
                }
            };
        }

        public static event OpcTypeDecodingFailedEventHandler DecodingFailed;

        public static event OpcTypeEncodingFailedEventHandler EncodingFailed;

        public static void Register(Assembly assembly)
        {
            Guard.ThrowIfNullDeep(assembly, nameof(assembly), false);

            Register(AssemblyTypeExtensions.GetLoadableTypes(assembly));
        }

        public static void Register(IEnumerable<Type> types)
        {
            Guard.ThrowIfNullDeep(types, nameof(types), false);

            foreach (var type in types)
            {
                if (type == null)
                {
                    continue;
                }

                // A type may be both an event type and a data type; then both registrations run.
                if (OpcEvent.IsEventType(type))
                {
                    OpcEvent.RegisterTypeByAttribute(type);
                }

                if (OpcData.IsDataType(type))
                {
                    OpcData.RegisterType(type);
                }

                // Nested types are handled by recursion, so types nested at any depth inside a
                // given type are visited too.
                Register(TypeHierarchy.GetNestedTypes(type));
            }
        }

        public static void Register(Type type, params Type[] types)
        {
            Guard.ThrowIfNullDeep(type, nameof(type), false);
            Guard.ThrowIfNullDeep(types, nameof(types), false);

            // The first type is placed ahead of the rest; for example, Register(A, B, C) processes
            // A, then B, then C.
            Register(Enumerable.Concat(new Type[] { type }, types));
        }

        public static void Unregister(Assembly assembly)
        {
            Guard.ThrowIfNullDeep(assembly, nameof(assembly), false);

            Unregister(AssemblyTypeExtensions.GetLoadableTypes(assembly));
        }

        public static void Unregister(IEnumerable<Type> types)
        {
            Guard.ThrowIfNullDeep(types, nameof(types), false);

            foreach (var type in types)
            {
                if (type == null)
                {
                    continue;
                }

                if (OpcEvent.IsEventType(type))
                {
                    OpcEvent.UnregisterTypeByAttribute(type);
                }

                if (OpcData.IsDataType(type))
                {
                    OpcData.UnregisterDataType(type);
                }

                Unregister(TypeHierarchy.GetNestedTypes(type));
            }
        }

        public static void Unregister(Type type, params Type[] types)
        {
            Guard.ThrowIfNullDeep(type, nameof(type), false);
            Guard.ThrowIfNullDeep(types, nameof(types), false);

            Unregister(Enumerable.Concat(new Type[] { type }, types));
        }

        internal static void RaiseDecodingFailed(Opc.Ua.IDecoder decoder, OpcEncodingType type, string propertyName, Type declaringType, object declaringInstance, OpcNodeId declaringTypeId, OpcNodeId encodingTypeId, Type decodedType, object decodedValue, string reason, Exception exception)
        {
            // The pattern copies the event delegate into a local, so a handler removed on another
            // thread between the check and the call cannot cause a null invocation.
            if (DecodingFailed is OpcTypeDecodingFailedEventHandler handler)
            {
                // The args are disposed as soon as every handler returns, so handlers must not
                // keep them for later use.
                using (var e = new OpcTypeDecodingFailedEventArgs(decoder, type, propertyName, declaringType, declaringInstance, declaringTypeId, encodingTypeId, decodedType, decodedValue, reason, exception))
                {
                    handler.Invoke(null, e);
                }
            }
        }

        internal static void RaiseEncodingFailed(Opc.Ua.IEncoder encoder, OpcEncodingType type, string propertyName, Type declaringType, object declaringInstance, OpcNodeId declaringTypeId, OpcNodeId encodingTypeId, Type encodedType, object encodedValue, string reason, Exception exception)
        {
            if (EncodingFailed is OpcTypeEncodingFailedEventHandler handler)
            {
                using (var e = new OpcTypeEncodingFailedEventArgs(encoder, type, propertyName, declaringType, declaringInstance, declaringTypeId, encodingTypeId, encodedType, encodedValue, reason, exception))
                {
                    handler.Invoke(null, e);
                }
            }
        }

        internal static void RegisterLoadedAssemblies()
        {
            // While dynamic registration is off, the flag stays false, so a later call made after
            // it is turned on still registers.
            if (!autoRegisterCompleted && OpcAutomatism.UseDynamicTypeRegistration)
            {
                var assemblies = AssemblyExtensions.GetNonSystemAssemblies(AppDomain.CurrentDomain);

                foreach (var assembly in assemblies)
                {
                    Register(assembly);
                }

                autoRegisterCompleted = true;
            }
        }
    }
}
