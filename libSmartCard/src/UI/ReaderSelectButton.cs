/*
 * Toolbar drop-down that rebuilds its list of card readers from a CardFactory each time it opens,
 * with a fixed "Remote Reader" entry at the end. Picking an entry other than the current one
 * stores its text in CurrentReader and raises ReaderChanged. When the factory reports a card
 * removed from that reader, the name is reset and CurrentReaderRemoved fires.
 */
namespace libSmartCard.UI
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using libPCSC;

	public class ReaderSelectButton : ToolStripDropDownButton
	{
		private CardFactory myFactory;
		public event EventHandler<ReaderChangeArgs> ReaderChanged;
		public event EventHandler<ReaderChangeArgs> CurrentReaderRemoved;

        /// <summary>
        /// An empty string means no reader is selected. onReaderSelect compares it with menu item
        /// text, and onReaderChange compares it with the reader name in the event.
        /// </summary>
        private string CurrentReader = "";


		public ReaderSelectButton(CardFactory Factory, EventHandler<ReaderChangeArgs> Changed, EventHandler<ReaderChangeArgs> ReaderRemoved)
		{
			initBase(Factory);
			ReaderChanged += Changed;
			CurrentReaderRemoved += ReaderRemoved;
		}

		public ReaderSelectButton(CardFactory Factory)
		{
			initBase(Factory);
		}

        private void initBase(CardFactory Factory)
        {
			myFactory = Factory;
		    // Both constructors pass through here, so every instance listens for the factory's
		    // reader notifications.
		    myFactory.ReaderChanged += onReaderChange;
		    this.Image = images.Card_terminal;
		    this.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.Text = "Reader";
		    this.TextImageRelation = TextImageRelation.ImageBeforeText;
        }

        protected override void OnDropDownShow(EventArgs e)
		{
			List<ReaderListItem> readers = null;

            try
			{
				readers = myFactory.ListReaders();
			}
			catch (SmartCardException sc)
			{
				new frmSmartcardException(sc).ShowDialog();
			}
			this.DropDownItems.Clear();
			if (readers != null)
			{
				foreach (ReaderListItem item in readers)
				{
					ToolStripMenuItem Aitem = new ToolStripMenuItem();
					Aitem.Text = item.ReaderName;
					Aitem.Click += this.onReaderSelect;
					Aitem.Image = images.Card_terminal;
					// Readers flagged IsEmpty are listed but greyed out and cannot be picked.
					Aitem.Enabled = !item.IsEmpty;
					this.DropDownItems.Add(Aitem);
				}
			}
			else
			{
				this.DropDownItems.Add("Kein Leser verfügbar !");
				this.DropDownItems[0].Enabled = false;
			}
			
			ToolStripMenuItem remote = new ToolStripMenuItem();
			remote.Text = "Remote Reader";
			remote.Click += this.onReaderSelect;
			remote.Image = images.Card_terminal;
			remote.Enabled = true;
			this.DropDownItems.Add(remote);

			base.OnDropDownShow(e);
		}

        public void onReaderSelect(object Sender, EventArgs e)
        {
            string reader = ((ToolStripMenuItem)Sender).Text;
            // Choosing the entry that is already selected raises no event.
            if (reader == CurrentReader)
            {
                return; //Nothing changed
            }
            CurrentReader = reader;
            if (ReaderChanged != null)
            {
                ReaderChanged(this, new ReaderChangeArgs(CurrentReader));
            }
        }

        private void onReaderChange(object sender, libPCSC.ReaderChangedArgs e)
        {
            // Only a card removal from the selected reader counts, and the selection is cleared
            // only when a handler is attached to CurrentReaderRemoved.
            if (e.Reader == CurrentReader && e.CardRemoved && CurrentReaderRemoved != null)
            {
                CurrentReader = "";
                CurrentReaderRemoved(this, new ReaderChangeArgs(CurrentReader));
            }
        }
    }
}
