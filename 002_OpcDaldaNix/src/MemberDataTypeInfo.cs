/*
 * Lazily turns each member that Q returns for a type into an rs.MemberSwitchEntry, giving it an
 * order and a running bit value.
 */
using System;
using System.Collections.Generic;
using Opc.DaldaNix;

internal partial class MemberDataTypeInfo : IOpcDataTypeInfo
{
    private static IEnumerable<rs.MemberSwitchEntry> EnumerateMembers(Type type, bool hasSwitchMember)
    {
        var members = Q(type);

        int nextBitValue;
        rs.MemberSwitchEntry entry;

        nextBitValue = 0;

        for(int i = 0; i < members.Length; i++)
        {
            var member = members[i];
            // The first member gets order -1, and so does every member when hasSwitchMember is
            // false; the others get their index.
            var order = (hasSwitchMember && i != 0)
                ? i : -1;

            entry = new rs.MemberSwitchEntry(member, order, nextBitValue);

            var switchMember = entry.fmw();
            // Keeps nextBitValue one past the highest Bit seen. For example, switch bits 0 and
            // then 3 make later entries start at 1 and then at 4.
            if(switchMember != null && nextBitValue <= switchMember.Bit)
            {
                nextBitValue = switchMember.Bit + 1;
            }

            yield return entry;
        }
    }
}
