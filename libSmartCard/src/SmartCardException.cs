/*
 * Defines the exception type for card operations, carrying a destination string, the name of the
 * method outside this class that raised it, a critical flag and an optional card status word.
 * Every constructor except the parameterless one records the caller by walking the call stack. The
 * static factories build preset messages for callers to throw. Only the four-argument constructor,
 * reached through UnExpectedSW, sets the status word and marks StatusWordException true, and every
 * factory marks the error critical.
 */
using System;
using System.Diagnostics;
using System.Reflection; 

namespace libSmartCard
{
    public class SmartCardException : Exception
    {
        /// <summary>
        /// Destination text given by the thrower; the factories pass it through as is, except
        /// Constructor, which adds a prefix.
        /// </summary>
        private string ExceptionDestination = "";
        private string callerMethod = "";
        /// <summary>
        /// Defaults to true, so the parameterless and two-argument constructors both yield a
        /// critical exception.
        /// </summary>
        private bool critical = true;
        /// <summary>
        /// Meaningful only when statusWordException is true; otherwise it stays 0.
        /// </summary>
        private int statusWord = 0;
        private bool statusWordException = false;

        public int StatusWord
        {
            get { return statusWord; }
        }
        public bool Critical
        {
            get { return critical; }
        }
        public bool StatusWordException
        {
            get { return statusWordException; }
        }

        public string Destionation
        {
            get { return ExceptionDestination;} 
        }

        public string CallerMethod
        {
            get { return callerMethod; }
        }
        /// <summary>
        /// Leaves destination and caller method empty, critical true and no status word.
        /// </summary>
        public SmartCardException()
        {
            
        }
        public SmartCardException(string sDestination,string sMessage) : base(sMessage)
        {
            ExceptionDestination = sDestination;
            callerMethod = getMethodName();
            critical = true;
        }
        public SmartCardException(string sDestination, string sMessage,bool bCritical)
            : base(sMessage)
        {
            ExceptionDestination = sDestination;
            callerMethod = getMethodName();
            critical = bCritical;
        }
        public SmartCardException(string sDestination, string sMessage, bool bCritical,int iStatusWord)
            : base(sMessage)
        {
            ExceptionDestination = sDestination;
            callerMethod = getMethodName();
            critical = bCritical;
            statusWordException = true;
            statusWord = iStatusWord;
        }
        /// <summary>
        /// Walks the stack from the innermost frame and returns Type.Method of the first frame
        /// whose declaring type is not named SmartCardException. This skips the frames of this
        /// method, the constructors and the factories, so the code that threw is reported. Returns
        /// an empty string when the stack has fewer than three frames or no such frame exists.
        /// </summary>
        private string getMethodName()
        {
            StackTrace st = new StackTrace();
            StackFrame[] sf = st.GetFrames();;
            if (sf.Length < 3)
                return "";
            foreach (StackFrame s in sf)
            {
                MethodBase mb = s.GetMethod();
                if(mb.DeclaringType.Name != "SmartCardException")
                    return mb.DeclaringType.Name +"." + mb.Name;
            }
            return "";
        }
        public static SmartCardException NotConnected(string sDestination)
        {
            return new SmartCardException(sDestination, "Not connected!", true);
        }
        public static SmartCardException NotImplemented(string sDestination)
        {
            return new SmartCardException(sDestination, "Not Implemented function!", true);
        }
        /// <summary>
        /// Prefixes the destination, so a destination of "Reader" is stored as
        /// "Constructor::Reader".
        /// </summary>
        public static SmartCardException Constructor(string sDestination, string sMessage)
        {
            return new SmartCardException("Constructor::" + sDestination, sMessage, true);
        }
        public static SmartCardException InvalidContext(string sDestination)
        {
            return new SmartCardException(sDestination, "Invalid Card context!",true);
        }
        /// <summary>
        /// The only factory that records a status word; its message text equals that of
        /// InvalidContext, so callers tell the two apart by StatusWordException.
        /// </summary>
        public static SmartCardException UnExpectedSW(string sDestination, int iSW)
        {
            return new SmartCardException(sDestination, "Invalid Card context!", true,iSW);
        }
        public static SmartCardException SelectMFFailed(string sDestination)
        {
            return new SmartCardException(sDestination, "MF selection failed!",true);
        }
        public static SmartCardException SelectAIDFailed(string sDestination,string sAID)
        {
            return new SmartCardException(sDestination, "AID selection failed: "+sAID, true);
        }
        public static SmartCardException SelectFIDFailed(string sDestination, string sFID)
        {
            return new SmartCardException(sDestination, "File selection failed: " + sFID, true);
        }
        public static SmartCardException MSESetFailed(string sDestination)
        {
            return new SmartCardException(sDestination, "MSE Set Kommando failed!", true);
        }
        public static SmartCardException InvalidConversion(string sDestination)
        {
            return new SmartCardException(sDestination, "Invalid parameter conversion", true);
        }
        /// <summary>
        /// Uses the supplied PC/SC error text as the message instead of a fixed one.
        /// </summary>
        public static SmartCardException PCSCError(string sDestination, string pcscErrorText)
        {
            return new SmartCardException(sDestination, pcscErrorText, true);
        }

    }
}
