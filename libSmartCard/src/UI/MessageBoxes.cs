using System.Windows.Forms;

namespace libSmartCard.UI {
    /// <summary>
    /// Static helpers around MessageBox. Every title comes from myLanguage, so setLanguage has to
    /// run before the first box if the titles should not be German.
    /// </summary>
    public class MessageBoxes {
        /// <summary>
        /// Legt die Sprache der App fest
        /// </summary>
        public static void setLanguage( Languages l ) {
            // This replaces the shared instance, so only boxes shown afterwards use the new
            // language.
            myLanguage = new mL(l);
        }
        /// <summary>
        /// Meldungsbox für eine erfolgreicht durchgeführte Aktion.
        /// </summary>
        public static void Success() {
            MessageBox.Show(myLanguage.getOrNot("mb_Success"), myLanguage.getOrNot("global_phrase_Info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Fehlermeldung mit der mitgelieferten Errormessage
        /// </summary>
        public static void Error( string ErrorMessage ) {
            // The message is shown exactly as passed in. Only the title is localised.
            MessageBox.Show((ErrorMessage), myLanguage.getOrNot("global_phrase_Info"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        /// <summary>
        /// Generische Fehlermeldung
        /// </summary>
        public static void ErrorUnknown() {
            MessageBox.Show(myLanguage.getOrNot("mb_Error"), myLanguage.getOrNot("global_phrase_Info"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        /// <summary>
        /// Gibt für zwei Buttons das Ergebnis wieder.
        /// </summary>
        public static DialogResult OKCancel( string Message ) {
            return MessageBox.Show((Message), myLanguage.getOrNot("global_phrase_Info"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }
        /// <summary>
        /// Gibt für zwei Buttons das Ergebnis wieder. Das Programm geht aber davon aus, dass hier der Text sich eher auf das positive Bejahen bezieht.
        /// </summary>
        public static DialogResult YesNo( string Message ) {
            return MessageBox.Show(Message, myLanguage.getOrNot("global_phrase_Info"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
        /// <summary>
        /// Wendet die Standardmeldung für bestimmten Text an.
        /// </summary>
        public static void Info( string information ) {
            MessageBox.Show(information, myLanguage.getOrNot("global_phrase_Info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Meldungsbox für das Ergebnis eines PINInits
        /// </summary>
        public static void result_PinInit( UIFunctions.LoginReturn result ) {
            // Every value other than Success counts as a failure and shows the error box. The same
            // holds for the two methods below.
            if( result == UIFunctions.LoginReturn.Success )
                Info(myLanguage.get("global_PinInit_Success"));
            else
                Error(myLanguage.get("global_PinInit_Error"));
        }
        /// <summary>
        /// Meldungsbox für das Ergebnis einer PINÄnderung
        /// </summary>
        public static void result_PinChange( UIFunctions.LoginReturn result ) {
            if( result == UIFunctions.LoginReturn.Success )
                Info(myLanguage.get("global_PinChange_Success"));
            else
                Error(myLanguage.get("global_PinChange_Error"));
        }
        /// <summary>
        /// Meldungsbox für das Ergebnis einer PINResetierung
        /// </summary>
        public static void result_PinReset( UIFunctions.LoginReturn result ) {
            if( result == UIFunctions.LoginReturn.Success )
                Info(myLanguage.get("global_PinReset_Success"));
            else
                Error(myLanguage.get("global_PinReset_Error"));
        }
        /// <summary>
        /// German is used until setLanguage is called.
        /// </summary>
        public static mL myLanguage = new mL(Languages.German);
    }
}
