/*
 * Builds and reads access rules stored as tag-length-value data. ACL wraps a raw rule body under
 * tag 0xAB with a one-byte length. AccessRuleObject parses such a 0xAB object back, splitting its
 * children into RuleConditionBundle groups that pair access modes with the conditions that follow
 * them. EveryOneRead then asks each bundle which condition types apply to instruction 0xB0.
 * ACLogcial is an abstract base for condition objects that keep their own TLV, report fixed
 * defaults and leave Access to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using libPCSC;

namespace libSmartCard.Types {
    public class ACL {
        public byte[] myBytes;

        /// <summary>
        /// Encodes the rule as tag 0xAB, one length byte, then the body, so a 3-byte body yields AB
        /// 03 and the 3 bytes. The length is cast to a byte, so the body must stay within 255
        /// bytes.
        /// </summary>
        public byte[] getBytes() {
            List<byte> bRet = new List<byte>();
            bRet.Add(0xAB);
            bRet.Add((byte)myBytes.Length);
            bRet.AddRange(myBytes);
            return bRet.ToArray();
        }

        /// <summary>
        /// The array is kept by reference, so later changes to it change what getBytes emits.
        /// </summary>
        public ACL(params byte[] bytes) {
            myBytes = bytes;
        }

        public static readonly ACL QUANEVIO3_ALL = new(new byte[] { 0x84, 0x01, 0xB0, 0x84, 0x01, 0xB1, 0x84, 0x01, 0xA0, 0x84, 0x01, 0xA1, 0x84, 0x01, 0xD6, 0x84, 0x01, 0xD7, 0x84, 0x01, 0xE4, 0x90, 0x00 });

        public static readonly ACL QUANEVIO2_ALL = new(new byte[] { 0x86, 0x18, 0xB0, 0x00, 0x00, 0x00, 0xFF, 0xFF, 0xD7, 0x12, 0x00, 0x00, 0xFF, 0xFF, 0xE5, 0x12, 0x00, 0x00, 0xFF, 0xFF, 0xEE, 0x00, 0x00, 0x00, 0xFF, 0xFF });

        public static readonly ACL Certificate_QUANEVIO3 = new(new byte[] { 0x84, 0x01, 0xB0, 0x84, 0x01, 0xB1, 0x84, 0x01, 0xA0, 0x84, 0x01, 0xA1, 0x90, 0x00, 0x84, 0x01, 0xD6, 0x84, 0x01, 0xD7, 0x84, 0x01, 0xE4, 0xA0, 0x10, 0xA4, 0x06, 0x95, 0x01, 0x08, 0x83, 0x01, 0x00, 0xA4, 0x06, 0x95, 0x01, 0x08, 0x83, 0x01, 0x01 });

        public static readonly ACL Certificate_QUANEVIO2 = new(new byte[] { 0x86, 0x18, 0xB0, 0x00, 0x00, 0x00, 0xFF, 0xFF, 0xD7, 0x12, 0x00, 0x00, 0xFF, 0xFF, 0xE5, 0x12, 0x00, 0x00, 0xFF, 0xFF, 0xEE, 0x00, 0x00, 0x00, 0xFF, 0xFF });
    }

    /// <summary>
    /// Groups the access modes of one rule with the conditions that follow them; AccessRuleObject
    /// fills both lists.
    /// </summary>
    public class RuleConditionBundle {
        public List<AccessConditions> Conditions;
        public List<AccessModeDO> Modes;

        public RuleConditionBundle() {
            this.Conditions = new List<AccessConditions>();
            this.Modes = new List<AccessModeDO>();

        }

        /// <summary>
        /// Null when either list is empty. Otherwise it adds every condition once for each mode
        /// holding the instruction, so two matching modes and three conditions give six entries,
        /// duplicates included. An empty array means no mode matched.
        /// </summary>
        public ConditionType[] getConditionType(byte Instruction) {
            if (this.Modes.Count == 0 || this.Conditions.Count == 0) {
                return null;
            }

            List<ConditionType> cRet = new List<ConditionType>();

            foreach (AccessModeDO am in this.Modes) {
                if (am.ContainsInstruction(Instruction)) {
                    foreach (AccessConditions m in this.Conditions) {
                        cRet.Add(m.getConditionType());
                    }
                }
            }

            return cRet.ToArray();
        }

    }

    public class AccessRuleObject {
        private byte[] myData;
        private List<RuleConditionBundle> myRuleConditions = new List<RuleConditionBundle>();
        public AccessRuleObject(byte[] bData) : this(new TLVObject(bData)) {
        }
        public AccessRuleObject(TLVObject t) {

            // The raw TLV is kept even when the checks below reject the object, so DATA can be set
            // while no bundles are parsed.
            this.myData = t?.TLV;

            RuleConditionBundle rcb = new RuleConditionBundle();

            // Set once a condition joins the current bundle; the next access mode then stores that
            // bundle and starts a new one.
            bool bCond = false;
            if (t == null) {
                return;
            }
            if (t.Tag != 0xAB) {
                return;
            }

            TLVObject[] tChildren = t.getSubObjects();
            if (tChildren == null) {
                return;
            }
            if (tChildren.Length == 0) {
                return;
            }

            //AccessConditions

            foreach (TLVObject tObject in tChildren) {
                // All condition tags fall through to one branch, which adds the condition and
                // skips the access-mode test.
                switch (tObject.Tag) {
                    case 0x90:
                        //Always
                    case 0x97:
                        //Never
                    case 0xA0:
                        //User Authentication Method (CHV|PIN|PSO CDS etc)
                    case 0xA4:
                        //Private Key Usage Period / Security conditition per AC Usage Qualifiers
                    case 0xA7:
                        // Confidentiality requirements
                    case 0xAF:
                        //And of (Multiple Access Conditions)
                    case 0xB4:
                        //Message Authentication Code as Security Cond.
                    case 0xB6:
                        //OR-Condition (Multiple Access Conditions)
                    case 0xB8:
                        //NOT-Condition
                        if (rcb == null) {
                            continue;
                        }
                        rcb.Conditions.Add(AccessCondition.getConditionInterface(tObject));
                        bCond = true;
                        continue;
                }



                // Tags 0x80 to 0x8F are access modes. Children 80, 90, 81, A0 give the bundle {80
                // | 90}; 81 then follows a condition, so that bundle is stored and {81 | A0}
                // begins. Other tags are ignored.
                if ((tObject.Tag & 0xF0) == 0x80) {
                    //Its an Access mode!
                    if (bCond) {
                        this.myRuleConditions.Add(rcb);
                        rcb = new RuleConditionBundle();
                        bCond = false;
                    }
					rcb.Modes.Add(new AccessModeDO(tObject));
                }
            }


            // rcb is never null here, so the last bundle is always stored, even one left empty
            // when no child matched.
            if (rcb != null) {
                this.myRuleConditions.Add(rcb);
            }
        }


        public byte[] DATA => this.myData;

        /// <summary>
        /// True as soon as any bundle lists ConditionType.EveryOne for instruction 0xB0, otherwise
        /// false.
        /// </summary>
        public bool EveryOneRead() {
            if(this.myRuleConditions == null) return false;

            foreach (RuleConditionBundle rcb in this.myRuleConditions) {
                // Null means the bundle lacks modes or conditions, so it is skipped.
                ConditionType[] ct = rcb.getConditionType(0xB0);
                if(ct != null)
                foreach (ConditionType c in ct) {
                    if (c == ConditionType.EveryOne) {
                        return true;
                    }
                }
            }

            return false;
        }

    }

    /// <summary>
    /// The AccessConditions members here return fixed values; only Access must come from a
    /// subclass.
    /// </summary>
    public abstract class ACLogcial : AccessConditions {
        protected TLVObject myTLV;

        public abstract bool Access(ACUsageQualifiers AccessType, Byte[] AccessData);

        public ACLogcial(byte[] bData) {
            myTLV = new TLVObject(bData);
        }

        public ACLogcial(TLVObject t) {
            this.myTLV = t;
        }

        /// <summary>
        /// Fixed defaults: the Invalid qualifier, NoCondition, and false for both never and ever
        /// access.
        /// </summary>
        public ACUsageQualifiers getQualifier() {
            return ACUsageQualifiers.Invalid;
        }

        public ConditionType getConditionType() {
            return ConditionType.NoCondition;
        }

        public bool NeverAccess() { return false; }
        public bool EverAccess() { return false; }

        public TLVObject getTLV() {
            return this.myTLV;
        }
    }


}
