namespace libSmartCard.Utility
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Returns the result of an Pin verification, ...
    /// </summary>
    public class PinRuleReturnValue
    {
        /// <summary>
        /// For which rule is this result
        /// </summary>
        public PinRuleReturnValue(PinRule rule, PinVerifyReturn value)
        {
            Rule = rule;
            Value = value;                   
        }
        /// <summary>
        /// The source rule
        /// </summary>
        public PinRule Rule { get; set; }

        public PinVerifyReturn Value { get; set; }
    };

    /// <summary>
    /// Handles a single Pin Rule.
    /// </summary>
    public class PinRule
    {
        private bool initialized;

        /// <summary>
        /// Intinialize a PinRule
        /// </summary>
        /// <param name="id">Which rule to use</param>
        /// <param name="rule">The search string</param>
        /// <param name="enabled">Is the pin rule enabled</param>
        /// <param name="ruleType">Which rule type is to be used</param>
        public PinRule(int id, string rule, bool enabled, PinRuleType ruleType)
        {
            this.Id = id;
            this.Expression = rule;
            this.Enabled = enabled;
            this.RuleType = ruleType;
            this.initialized = true;
        }

        /// <summary>
        /// The ID of the rule
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// The Expression to be used for pin rules
        /// </summary>
        public string Expression { get; set; }
        /// <summary>
        /// Signals whether the rule will be applied
        /// </summary>
        public bool Enabled { get; set; }
        
        /// <summary>
        /// Get or set the ruletype used for internal processing
        /// </summary>
        public PinRuleType RuleType { get; set; }
        
        /// <summary>
        /// Verify this pin rule against the given pin.
        /// </summary>
        /// <param name="Pin"></param>
        /// <param name="iMinlen"></param>
        /// <param name="iMaxLen"></param>
        /// <returns></returns>
        public PinVerifyReturn Verify(string Pin, int iMinlen, int iMaxLen)
        {
            // The length limits are checked before the rule itself. A PIN of the wrong length
            // reports ToShort or ToLong even if the rule type would also reject it.
            if (!this.initialized)
                return PinVerifyReturn.NotInitialized;

            if (!this.Enabled)
                return PinVerifyReturn.RuleDisabled;

            // Throws if Pin is null.
            if (Pin.Length < iMinlen)
                return PinVerifyReturn.ToShort;

            if (Pin.Length > iMaxLen)
                return PinVerifyReturn.ToLong;

            // Rule types other than RegEx and Methode accept any PIN that passes the length
            // checks.
            switch (this.RuleType)
            {
                case PinRuleType.RegEx:
                    return VerifyRegEx(Pin);

                case PinRuleType.Methode:
                    return VerifyMethode(Pin);
            }

            return PinVerifyReturn.Ok;
        }

        /// <summary>
        /// Verify Pin and check if any pinrule has been broken.
        /// </summary>
        /// <param name="Pin"></param>
        /// <returns></returns>
        private PinVerifyReturn VerifyMethode(string Pin)
        {
            // Rule 1 rejects three identical characters in a row, and rule 2 rejects
            // three-character ascending or descending runs. Any other Id is accepted.
            switch (this.Id)
            {
                case 1:
                    return VerifyRule1(Pin);
                case 2:
                    return VerifyRule2(Pin);
            }

            return PinVerifyReturn.Ok;
        }

        /// <summary>
        /// Verify Pin and check if any pinrule has been broken.
        /// </summary>
        /// <param name="Pin"></param>
        /// <returns></returns>
        private PinVerifyReturn VerifyRegEx(string Pin)
        {
            // The expression describes forbidden PINs: a match means rejection, not acceptance.
            var regEx = new Regex(this.Expression);
            Match m = regEx.Match(Pin);

            if (m.Success == true)
                return PinVerifyReturn.RuledOut;
            
            return PinVerifyReturn.Ok;
        }

        private PinVerifyReturn VerifyRule1(string Pin)
        {
            try
            {
                char[] chr = Pin.ToCharArray();

                for (int i = 0; i < chr.Length; i++)
                {
                    int iChar = Convert.ToInt32(chr[i]);
                    int iCharNext = 0;
                    int iCharNextN = 0;

                    if (i + 1 < chr.Length)
                        iCharNext = Convert.ToInt32(chr[i + 1]);

                    // A character with code 0 is treated as the end of the PIN, so runs involving
                    // NUL are never detected.
                    if (iCharNext != 0)
                    {
                        if (iChar == iCharNext)
                        {
                            if (i + 2 < chr.Length)
                                iCharNextN = Convert.ToInt32(chr[i + 2]);

                            if (iCharNextN != 0)
                            {
                                if (iChar == iCharNextN)
                                {
                                    // Found same char at i,i+1,+2
                                    return PinVerifyReturn.RuledOut;
                                }
                            }
                        }
                    }
                }

                return PinVerifyReturn.Ok;
            }
            catch
            {
                return PinVerifyReturn.UnknownError;
            }
        }

        private PinVerifyReturn VerifyRule2(string Pin)
        {
            try
            {
                char[] chr = Pin.ToCharArray();

                for (int i = 0; i < chr.Length; i++)
                {
                    int iChar = Convert.ToInt32(chr[i]);
                    int iCharNext = 0;
                    int iCharNextN = 0;

                    if (i + 1 < chr.Length)
                        iCharNext = Convert.ToInt32(chr[i + 1]);

                    if (iCharNext != 0)
                    {
                        // Catches ascending runs such as "123" or "abc", with each character code
                        // increasing by one.
                        if (iChar + 1 == iCharNext)
                        {
                            if (i + 2 < chr.Length)
                                iCharNextN = Convert.ToInt32(chr[i + 2]);

                            if (iCharNextN != 0)
                            {
                                if (iChar + 2 == iCharNextN)
                                {
                                    return PinVerifyReturn.RuledOut;
                                }
                            }
                        }
                    }
                }

                for (int i = 0; i < chr.Length; i++)
                {
                    int iChar = Convert.ToInt32(chr[i]);
                    int iCharNext = 0;
                    int iCharNextN = 0;

                    if (i + 1 < chr.Length)
                        iCharNext = Convert.ToInt32(chr[i + 1]);

                    if (iCharNext != 0)
                    {
                        // Catches descending runs such as "321", checked in a second pass so both
                        // directions are covered.
                        if (iChar - 1 == iCharNext)
                        {
                            if (i + 2 < chr.Length)
                                iCharNextN = Convert.ToInt32(chr[i + 2]);

                            if (iCharNextN != 0)
                            {
                                if (iChar - 2 == iCharNextN)
                                {
                                    return PinVerifyReturn.RuledOut;
                                }
                            }
                        }
                    }
                }

                return PinVerifyReturn.Ok;
            }
            catch
            {
                return PinVerifyReturn.UnknownError;
            }
        }    
    }
}
