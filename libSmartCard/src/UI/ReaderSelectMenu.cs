/*
 * A menu item that asks a CardFactory for the PC/SC readers each time its drop-down opens, and
 * builds one sub-item per reader whose text, icon and enabled state come from the reader's status.
 * The items are cleared again when the drop-down hides. A click on an item, or a call to
 * SelectFirst, goes through ManualSelect, which checks the reader with the factory, stores it in
 * CurrentReader and raises ReaderChanged. The factory's ReaderChanged event drives onReaderChange,
 * which clears CurrentReader on card removal, auto-selects a reader while none is current, and
 * otherwise forwards to MenuUpdate. On Mono the factory subscription and the ReaderChanged and
 * CurrentReaderRemoved handlers are not attached.
 */
using System;
using System.Collections.Generic;
using libPCSC;

namespace libSmartCard.UI
{
	using System.Windows.Forms;

	/// <summary>
	/// ToolStrip MenuItem which lists Smartcard readers
	/// </summary>
	public class ReaderSelectMenu : ToolStripMenuItem
	{
		/// <summary>
		/// Raised by ManualSelect with the new reader name, and only after the factory accepts the
		/// reader's card.
		/// </summary>
		public event EventHandler<ReaderChangeArgs> ReaderChanged = null;
		/// <summary>
		/// Raised from onReaderChange with an empty reader name, because CurrentReader is cleared
		/// before the args are built.
		/// </summary>
		public event EventHandler<ReaderChangeArgs> CurrentReaderRemoved = null;
		/// <summary>
		/// Receives the factory's args unchanged whenever onReaderChange does not end in an
		/// automatic selection.
		/// </summary>
		public event EventHandler<ReaderChangedArgs> MenuUpdate = null;

 
		/// <summary>
		/// Runs the chained constructors first, then switches the language and re-reads the
		/// caption, which was already set in the default language.
		/// </summary>
		public ReaderSelectMenu(CardFactory Factory, EventHandler<ReaderChangeArgs> Changed, EventHandler<ReaderChangeArgs> ReaderRemoved, EventHandler<ReaderChangedArgs> UpdateMenu, Languages ml) : this(Factory, Changed, ReaderRemoved, UpdateMenu) {
			myLanguage.Language = ml;
			this.Text = myLanguage.get("ReaderMenu");
		}

        public ReaderSelectMenu(CardFactory Factory, EventHandler<ReaderChangeArgs> Changed, EventHandler<ReaderChangeArgs> ReaderRemoved, EventHandler<ReaderChangedArgs> UpdateMenu) : this(Factory, Changed, ReaderRemoved) {
           this.MenuUpdate += UpdateMenu;
        }

		public ReaderSelectMenu(CardFactory Factory,
            EventHandler<ReaderChangeArgs> Changed, EventHandler<ReaderChangeArgs> ReaderRemoved) 
            : this(Factory) {
			if (!HelperClass.IsRunningOnMono()) {
                this.ReaderChanged += Changed;
				CurrentReaderRemoved += ReaderRemoved;
			}
		}

        public ReaderSelectMenu(CardFactory Factory)
        {

            this.myFactory = Factory;
            // The null check comes before any event is subscribed, so a null factory stops
            // construction with nothing attached.
            if (this.myFactory == null) throw new Exception("Error initiating Reader: myFactory is null");

            if (!HelperClass.IsRunningOnMono())
            {
                myFactory.ReaderChanged += new System.EventHandler<libPCSC.ReaderChangedArgs>(this.onReaderChange);
            }
            this.Text = myLanguage.get("ReaderMenu");
            HelperClass.DebugMac("ReaderSelectMenu created");
        }

		/// <summary>
		/// An empty string means no reader is selected, and it makes onReaderChange try an
		/// automatic selection.
		/// </summary>
		string CurrentReader = "";
		/// <summary>
		/// Starts in German; the Language property or the five-argument constructor changes it.
		/// </summary>
		uiLang myLanguage = new uiLang(Languages.German);

        public Languages Language
        {
            get { return myLanguage.Language; }
            set {
                myLanguage.Language = value;
                this.Text = myLanguage.get("ReaderMenu");
            }
        }

        private delegate void updateItemsDelegate(ReaderChangedArgs e);

		CardFactory myFactory;

		/// <summary>
		/// Rebuilds the whole list on every opening. rd stays null when the context is invalid or
		/// when listing fails twice, and that leads to the single disabled "not available" entry.
		/// </summary>
		protected override void OnDropDownShow(EventArgs e)
		{
			List<ReaderListItem> rd = null;
            HelperClass.DebugMac("OnDropDownShow");
            try
			{
				if (myFactory.validContext) {
					rd = myFactory.ListReaders();
                    HelperClass.DebugMac("valid context list readers");
				} else {
                    HelperClass.DebugMac("OnDropDownShow invalid context");
                }
			}
			catch (SmartCardException)
			{
				// A SmartCardException while listing is handled by discarding the factory and
				// building a new one, which takes over the reader events, then listing once more;
				// a second failure is shown in a dialog and the menu falls back to the "not
				// available" entry.
				try {
					myFactory.ReaderChanged -= this.onReaderChange;
					myFactory = null;

                    // If a command-line word equals MICROSD in any letter case, the replacement
                    // factory uses the microSD configuration; otherwise the default factory is
                    // built.
                    string[] sCommand = Environment.CommandLine.Split(' ');
                    foreach (string myStr in sCommand)
                    {
                        if (myStr.ToUpper() == "MICROSD")
                        {
                            myFactory = new CardFactory(new libPCSC.pcscWrapper.microSdConfiguration(""));
                            break;
                        }
                    }

					if (myFactory == null) {
						myFactory = new CardFactory(!HelperClass.IsRunningOnMono());
                        HelperClass.DebugMac("myFactory was null");
                    }

					if (myFactory == null) {
						throw new SmartCardException("ReaderSelectMenu", "myFactory is null");
					}
					if (!HelperClass.IsRunningOnMono()) {
						myFactory.ReaderChanged += new System.EventHandler<libPCSC.ReaderChangedArgs>(this.onReaderChange);
					}

					rd = myFactory.ListReaders();
                    HelperClass.DebugMac("finally list readers");
				}
				catch (SmartCardException e1)
				{
					new frmSmartcardException(e1).ShowDialog();
				}
			}

			this.DropDownItems.Clear();
            HelperClass.DebugMac("dropdown clear");

			if (rd != null && rd.Count > 0)
			{
                HelperClass.DebugMac("readers found");
				foreach (ReaderListItem r in rd)
				{
					ToolStripMenuItem tr = new ToolStripMenuItem();
					tr.Text = (r.IsEmpty) ? r.ReaderName + " | " + myLanguage.getOrNot("ReaderEmpty") : r.ReaderName + " | " + r.ATRasString;
					tr.Tag = r;
					tr.Click += this.onReaderSelect;
					tr.Enabled = r.IsAvailable;
					// Example: a reader holding a card that is not available gets Question2 and
					// stays disabled. An available card gets EEPROM_chip and is enabled. An empty
					// reader keeps Card_terminal, is disabled and shows a tooltip.
					tr.Image = images.Card_terminal;
					if (!r.IsEmpty) {
						tr.Image = images.Question2;
						if (r.IsAvailable) {
							tr.Enabled = true;
							tr.Image = images.EEPROM_chip;
						}
					} else {
						tr.Enabled = false;
						tr.ToolTipText = myLanguage.getOrNot("ErrorReaderEmptyOrNoQUANEVIO");
					}
                    HelperClass.DebugMac("reader add " + tr.Text);
					this.DropDownItems.Add(tr);

				}
			} else {
				this.DropDownItems.Add(UIlanguage.get("rmNotAvailable"));
				// Disabling this entry also keeps SelectFirst and SelectFirstNoEvent from casting
				// its missing Tag, since they check Enabled before the cast.
				this.DropDownItems[0].Enabled = false;
			}
			// The base call comes after the items are built, so the drop-down opens with the new
			// list.
			base.OnDropDownShow(e);
		}

		protected override void OnDropDownHide(EventArgs e)
		{
			base.OnDropDownHide(e);
			// Because of this, DropDownItems is empty between openings, which is why the
			// SelectFirst methods call OnDropDownShow themselves before searching.
			this.DropDownItems.Clear();
		}

		/// <summary>
		/// Walks the items from first to last and raises the selection for the first enabled HBA or
		/// QUANEVIO reader.
		/// </summary>
		public void SelectFirst()
		{
			this.OnDropDownShow(null);
			if (DropDownItems.Count > 0)
			{
				for (int i = 0; i < DropDownItems.Count; i++)
				{
					if (DropDownItems[i].Enabled) {
						if (((ReaderListItem)DropDownItems[i].Tag).IsHBA || ((ReaderListItem)DropDownItems[i].Tag).IsQUANEVIO) {
							// The item is passed as sender, just as a click would pass it, so
							// onReaderSelect can read its Tag.
							onReaderSelect(DropDownItems[i], null);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets CurrentReader to the first enabled HBA or QUANEVIO reader without raising
		/// ReaderChanged; returns null when none qualifies.
		/// </summary>
		public String SelectFirstNoEvent()
		{
			this.OnDropDownShow(null);
			if (DropDownItems.Count > 0)
			{
				for (int i = 0; i < DropDownItems.Count; i++)
				{
					if (DropDownItems[i].Enabled) {
						if (((ReaderListItem)DropDownItems[i].Tag).IsHBA || ((ReaderListItem)DropDownItems[i].Tag).IsQUANEVIO) {
							CurrentReader = ((ReaderListItem)DropDownItems[i].Tag).ReaderName;
							return CurrentReader;
						}
					}
				}
			}
			return null;
		}

		private void ManualSelect(String sReader)
		{
			// If the factory rejects the reader's card, the call returns with CurrentReader
			// unchanged and no event raised.
			if (!myFactory.ReaderValidCard(sReader))
				return;

			CurrentReader = sReader;
            HelperClass.DebugMac("Manual Select " + CurrentReader);

			if (ReaderChanged != null) {
				HelperClass.DebugMac("Manual Select ReaderChanged");
				ReaderChanged(this, new ReaderChangeArgs(CurrentReader));
			} else {
				HelperClass.DebugMac("Manual Select ReaderChanged NULL");
			}
		}

		public void onReaderSelect(Object Sender, EventArgs e)
		{
            HelperClass.DebugMac("onReaderSelect");
            
            // The sender must be a ToolStripMenuItem whose Tag is a ReaderListItem; otherwise the
            // cast throws.
            String SelectedReader = ((ReaderListItem)((ToolStripMenuItem)Sender).Tag).ReaderName;
            HelperClass.DebugMac("onReaderSelect " + SelectedReader);
            ManualSelect(SelectedReader);
      
		}

		public void updateItems()
		{
			// The "not available" entry has no reader and is skipped; each call attaches another
			// Click handler to the same item.
			foreach (ToolStripMenuItem tr in DropDownItems)
			{
				ReaderListItem r = tr.Tag as ReaderListItem;
				if (r == null) continue;
				tr.Text = (r.IsEmpty) ? r.ReaderName + " | " + myLanguage.getOrNot("ReaderEmpty") : r.ReaderName + " | " + r.ATRasString;
				tr.Tag = r;
				tr.Click += new System.EventHandler(this.onReaderSelect);
				tr.Enabled = r.IsAvailable;
				tr.Image = images.Card_terminal;
				if (!r.IsEmpty) {
					tr.Image = images.Question2;
					if (r.IsAvailable) {
						tr.Enabled = true;
						tr.Image = images.EEPROM_chip;
					}
				} else {
					tr.ToolTipText = myLanguage.getOrNot("ErrorReaderEmptyOrNoQUANEVIO");
				}
			}
		}

		/// <summary>
		/// PC/SC Reader Change Event
		/// </summary>
		private void onReaderChange(object sender, ReaderChangedArgs e)
		{
            HelperClass.DebugMac("onReaderChange");
            // Removal is reported only for the current reader; CurrentReader is reset even when
            // no listener is attached.
            if (e.Reader == CurrentReader)
            {
                if (e.CardRemoved)
                {
                    CurrentReader = "";
                    if (CurrentReaderRemoved != null)
                    {
                        CurrentReaderRemoved(this, new ReaderChangeArgs(CurrentReader));
                    }
				}
            }

			// This is reached both after the removal above and whenever nothing was selected yet.
			if (CurrentReader == "")
			{
				HelperClass.DebugMac("onReaderChange CurrentReader empty");
				List<ReaderListItem> rl = myFactory.ListReaders();
				int iCount = 0;
				string ValidReader = "";
				// Returns at the first listed reader whose name matches the event's reader, even
				// an unavailable one, and leaves the card check to ManualSelect. Example: readers
				// A (available) and B (unavailable) with an event for C give iCount 1, so A is
				// selected.
				foreach (ReaderListItem r in rl)
				{
					if (r.IsAvailable) {
						iCount++;
						ValidReader = r.ReaderName;
					}

                    if (r.ReaderName.Equals(e.Reader)) {
                        HelperClass.DebugMac("onReaderChange Manual Select");
                        ManualSelect(e.Reader);
                        return;
                    }
				}
				if (iCount == 1) { // if only reader, take it no matter what
					HelperClass.DebugMac("onReaderChange Manual Select only 1");
					ManualSelect(ValidReader);
					return;
				}
			}

			// Also reached when a current reader stays selected, or when no single available
			// reader could be chosen.
			if (MenuUpdate != null)
			{
				MenuUpdate(this, e);
			}
		}
	}

	/// <summary>
	/// Custom Argument passed to the Reader-Selected/Removed Event
	/// </summary>
	public class ReaderChangeArgs : EventArgs
	{
		/// <summary>
		/// Not set by this class, so it keeps its default of false.
		/// </summary>
		public bool SelectConfirmed { get; set; }
		public string Reader {
			get { return reader; }
		}
		string reader = "";

		public ReaderChangeArgs(String sReader)
		{
			// Stored as given, so a null name passed in comes back as null from Reader.
			reader = sReader;
		}

    }
}
