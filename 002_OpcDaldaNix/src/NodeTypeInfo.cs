/*
 * Yields a MemberInfoWrapper around each member in the array from Q for the given type, lazily and
 * in array order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Opc.DaldaNix;

internal sealed partial class NodeTypeInfo : IOpcNodeTypeInfo {

    private static IEnumerable<MemberInfoWrapper> EnumerateMembers(Type type) {

        MemberInfo[] array = Q(type);

        for (int i = 0; i < array.Length; i++) {
            MemberInfo member = array[i];
            yield return new MemberInfoWrapper(member);
        }

    }

}
