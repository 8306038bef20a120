using System;
using System.Collections.Generic;
using libPCSC;

namespace libSmartCard.Types
{
    /// <summary>
    /// Access mode data object of an AB rule: 80 = access mode byte (AMEFBitMap), 81..8F = the
    /// command header bytes the rule covers, present as flagged by APDUBytes in the tag.
    /// </summary>
    public class AccessModeDO
    {
        private readonly List<byte> instructions = new List<byte>();

        public AccessModeDO(TLVObject t)
        {
            byte[] v = t.Value ?? new byte[0];
            if (t.Tag == (int)AccessTags.BitMap)
            {
                byte am = v.Length > 0 ? v[v.Length - 1] : (byte)0;
                if ((am & (byte)AMEFBitMap.ReadSearch) != 0) instructions.AddRange(new byte[] { 0xB0, 0xB1, 0xB2, 0xB3, 0xA2 });
                if ((am & (byte)AMEFBitMap.Update) != 0) instructions.AddRange(new byte[] { 0xD6, 0xD7, 0xDC, 0xDD });
                if ((am & (byte)AMEFBitMap.AppendRecord) != 0) instructions.Add(0xE2);
                if ((am & (byte)AMEFBitMap.Deactivate) != 0) instructions.Add(0x04);
                if ((am & (byte)AMEFBitMap.Activate) != 0) instructions.Add(0x44);
                if ((am & (byte)AMEFBitMap.Terminate) != 0) instructions.Add(0xE8);
                if ((am & (byte)AMEFBitMap.DeleteSelf) != 0) instructions.Add(0xE4);
            }
            else if ((t.Tag & (int)APDUBytes.INS) != 0)
            {
                int i = (t.Tag & (int)APDUBytes.CLA) != 0 ? 1 : 0;
                if (v.Length > i)
                    instructions.Add(v[i]);
            }
        }

        /// <summary>
        /// True when this access mode covers the instruction INS (e.g. 0xB0 READ BINARY).
        /// </summary>
        public bool ContainsInstruction(byte INS)
        {
            return instructions.Contains(INS);
        }
    }

    /// <summary>
    /// Builds the condition object for one security condition data object of an AB rule.
    /// </summary>
    public static class AccessCondition
    {
        public static AccessConditions getConditionInterface(TLVObject t)
        {
            return new SecurityCondition(t);
        }

        /// <summary>
        /// 90 always, 97 never, A4 authentication with usage qualifier 95 (08 = password), B4/B6/B8
        /// secure messaging; the logical A0/A7/AF give no single condition.
        /// </summary>
        private class SecurityCondition : AccessConditions
        {
            private readonly TLVObject myTLV;

            public SecurityCondition(TLVObject t)
            {
                myTLV = t;
            }

            public bool Access(ACUsageQualifiers AccessType, byte[] AccessData)
            {
                return EverAccess() || (!NeverAccess() && getQualifier() == AccessType);
            }

            public bool NeverAccess() => myTLV.Tag == (int)AccessTags.Never;

            public bool EverAccess() => myTLV.Tag == (int)AccessTags.Always;

            public ConditionType getConditionType()
            {
                switch ((AccessTags)myTLV.Tag)
                {
                    case AccessTags.Always: return ConditionType.EveryOne;
                    case AccessTags.Never: return ConditionType.Never;
                    case AccessTags.Authentication: return getQualifier() == ACUsageQualifiers.Password ? ConditionType.Password : ConditionType.Authentication;
                    case AccessTags.SMMac: return ConditionType.MAC;
                    case AccessTags.SMSignature: return ConditionType.Signature;
                    case AccessTags.SMEncryption: return ConditionType.SM;
                    default: return ConditionType.NoCondition;
                }
            }

            public ACUsageQualifiers getQualifier()
            {
                byte[] q = myTLV.hasSubObject((int)AccessTags.UsageQualifier) ? myTLV.getSubObject((int)AccessTags.UsageQualifier).Value : null;
                return q != null && q.Length > 0 ? (ACUsageQualifiers)q[0] : ACUsageQualifiers.Invalid;
            }

            public TLVObject getTLV() => myTLV;
        }
    }
}
