namespace libSmartCard.UI
{
    /// <summary>
    /// PIN dialogs of the card manager.
    /// </summary>
    public static partial class UIFunctions
    {
        /// <summary>
        /// Result of a PIN dialog: done, cancelled by the user, cancelled by the system (card or
        /// reader), the new PIN broke a PIN rule, or the card refused the PIN.
        /// </summary>
        public enum LoginReturn
        {
            Erfolg = 0,
            Success = Erfolg,
            AbgebrochenAnwender,
            AbgebrochenSystem,
            RegelError,
            Fehler
        }
    }
}
