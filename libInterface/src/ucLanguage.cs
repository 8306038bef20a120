using System.Windows.Forms;
using libSmartCard.UI;

namespace libInterface
{
    /// <summary>
    /// Base of the plug-in panels that follow the language: myLanguage is their text table.
    /// </summary>
    public class ucLanguage : UserControl
    {
        protected mL myLanguage;
        /// <summary>The host's "View: Extended" when the panel was made.</summary>
        protected bool extendedView;

        public ucLanguage(mL language, bool extendedView = false)
        {
            myLanguage = language;
            this.extendedView = extendedView;
        }

        public virtual void updateLanguage(Languages l)
        {
            myLanguage.Language = l;
        }
    }
}
