using System;

namespace libSmartCard.Utility
{
	#region SmartAPDU Class

	/// <summary>
	/// Sends a String-Array of APDUs to a MiniDriver / SmartCard
	/// </summary>
	public class SmartAPDU
	{
		#region Objekte
		private string[] myCommands;
		private SmartCard myCard;
		private DateTime myTime;
		#endregion

		/// <summary>
		/// initialize Object
		/// </summary>
		public SmartAPDU(string[] commands, SmartCard card)
		{
			this.myCommands = commands;
			this.myCard = card;
		}

		#region events
		public event SmartAPDUOutputHandler OutputAdd;

		private void addOutput(object sender, SmartAPDUEventArgs e)
		{
			// Handlers get the sender and args as passed; with no subscriber the output is
			// dropped.
			if(this.OutputAdd != null)
				this.OutputAdd(sender, e);
		}
		#endregion

		#region public operations
		/// <summary>
		/// starts sending commands to the SmartCard / minidriver
		/// </summary>
		public bool SendCommands()
		{
			return this.SendCommands(false);
		}

		/// <summary>
		/// Sends all commands to the card and checks 9000 if desired by user
		/// </summary>
		/// <param name="bCheck9000">true if each APDU Result has to be checked with 9000</param>
		public bool SendCommands(bool bCheck9000)
		{
			myTime = DateTime.Now;
			int nCmdLine = 1;
			if(this.myCommands != null && this.myCommands.Length > 0)
			{
				//loop thru all commands and send them to the card
				foreach(string sSend in this.myCommands)
				{
					if(sSend.Length > 0)
					{
						//if line startswith # then its a comment
						if(sSend[0] == '#' || sSend[0] == ';')
						{
							this.addOutput(this, new SmartAPDUEventArgs(sSend, OutputType.Comment));
							nCmdLine++;
							continue;
						}
							//if command is CLEARLOG then log is empty
						else if(sSend.StartsWith("clearlog", true, null))
						{
							this.addOutput(this, new SmartAPDUEventArgs("", OutputType.ClearLog));
							nCmdLine++;
							continue;
						}
							//if command is timer
						else if(sSend.StartsWith("timer_start:", true, null))
						{
							// Restarting the timer lets a later timer_stop measure only the
							// section in between.
							this.myTime = DateTime.Now;
							this.addOutput(this, new SmartAPDUEventArgs(sSend.Substring("timer_start:".Length), OutputType.Timer));
							nCmdLine++;
							continue;
						}
						else if(sSend.StartsWith("timer_stop:", true, null))
						{
							// Without a timer_start the time is measured from the start of
							// SendCommands, where myTime is set.
							TimeSpan ts = DateTime.Now.Subtract(myTime);
							this.addOutput(this, new SmartAPDUEventArgs(sSend.Substring("timer_stop:".Length) + ts.ToString(), OutputType.Timer));
							nCmdLine++;
							continue;
						}

						//else: its a command
						else 
						{
							// Only lines with a send tag go to the card; any other text is
							// reported and skipped without stopping the script.
							if(sSend.StartsWith("send:", true, null) || sSend.StartsWith("s:", true, null))
							{
								//check if line is a command
								if(!parseSend(sSend, bCheck9000))
								{
									// A failed send stops the whole script, and the remaining
									// lines are not processed.
									this.addOutput(this, new SmartAPDUEventArgs("Invalid Response, stop scripting !", OutputType.ResponseError));
									return false;
								}
							}
							else
								this.addOutput(this, new SmartAPDUEventArgs("Invalid Command in line " + nCmdLine.ToString(), OutputType.ResponseError));
							
							nCmdLine++;
							continue;	
						}
					}
					else
					{
						// Empty lines still advance the line count so error messages match the
						// script line.
						this.addOutput(this, new SmartAPDUEventArgs("", OutputType.Comment));
						nCmdLine++;
					}

				}
				return true;
			}
			else
				return false;
		}
		#endregion

		#region private methods
		/// <summary>
		/// parses a send: command, sends the apdu to the card and displays the result in Output Window
		/// valid commands are:
		/// 
		/// send:FF88, XX06,8CFFFF0000FFFF
		/// send:s, XX06,8CFFFF0000FFFF
		/// send:s,FF88XXXXFFFF
		/// send:s,XXXXFFFF
		/// </summary>
		private bool parseSend(string sSend)
		{
			return this.parseSend(sSend, false);
		}

		/// <summary>
		/// parses a send: command, sends the apdu to the card and displays the result in Output Window
		/// and optional checks if the rersult is 9000 ok
		/// 
		/// valid commands are:
		/// 
		/// send:FF88, XX06,8CFFFF0000FFFF
		/// send:s, XX06,8CFFFF0000FFFF
		/// send:s,FF88XXXXFFFF
		/// send:s,XXXXFFFF
		/// </summary>
		private bool parseSend(string sSend, bool bCheck9000)
		{
			//return value
			bool ret = true;
			// Both ':' and ',' split, so index 0 is the tag, index 1 the APDU and any further
			// items are expected status words.
			char[] sp = {':',','};
			//remove all spaces
			sSend = sSend.Replace(" ", "");
			//split string at , and :
			string [] sSendAPDU = sSend.Split(sp);

			//we need at least 2 parameter !
			if(sSendAPDU == null || (!sSendAPDU[0].StartsWith("send", true, null) && !sSendAPDU[0].StartsWith("s", true, null))
				|| sSendAPDU.Length <= 1 || (sSendAPDU[1].Length % 2) != 0)
			{
				this.addOutput(this, new SmartAPDUEventArgs("Invalid Command in line ", OutputType.CommandError));
				return true;
			}
			
			//convert to big letters
			sSendAPDU[1] = sSendAPDU[1].ToUpper();
			//check if XX does exist
			while(true)
			{
				if(sSendAPDU[1].Contains("XX"))
				{
					int idx = sSendAPDU[1].IndexOf("XX");
					// XX is replaced by the count of bytes that follow it; e.g. "XX06" + 7 data
					// bytes gives 16 hex chars after idx, so 16/2-1 = 7 → "07".
					int val = ((sSendAPDU[1].Length - idx)/2) - 1;
					//remove "XX"
					sSendAPDU[1] = sSendAPDU[1].Remove(idx, 2); 
					//insert Length - 1
					sSendAPDU[1] = sSendAPDU[1].Insert(idx, val.ToString("X2"));
					// Restart the scan so each marker is resolved left to right; earlier markers
					// stay valid because each replacement keeps the string length.
					continue;
				}
				else if(sSendAPDU[1].Contains("YY"))
				{
					int idx = sSendAPDU[1].IndexOf("YY");
					// YY counts two bytes fewer than the bytes after it, so it covers the data
					// only when the marker and one more byte lead the rest.
					int val = ((sSendAPDU[1].Length - idx)/2) - 2;
					//remove "YY"
					sSendAPDU[1] = sSendAPDU[1].Remove(idx, 2); 
					//insert Length - 2
					sSendAPDU[1] = sSendAPDU[1].Insert(idx, val.ToString("X2"));
					continue;
				}

				break;
			}
			
			//convert data to byte[] array
			byte [] sendData = SBConvert.HexStringToByte(sSendAPDU[1]);
			//check if it could be converted
			if(sendData != null)
			{
				try
				{
					//send APDU
					byte [] retdata = myCard.Transmit(sendData);

					//check return data
					if(retdata == null)
					{
						this.addOutput(this, new SmartAPDUEventArgs("Response failure !!", OutputType.CommandError));
						return false;
					}
					else
					{
						
						this.addOutput(this, new SmartAPDUEventArgs("Sent: " + sSendAPDU[1], OutputType.Resonse));
						// The two status-word bytes are counted apart from the data, e.g. a
						// 10-byte response shows "8+2 bytes".
						this.addOutput(this, new SmartAPDUEventArgs("Recieved (" + (retdata.Length-2).ToString() + "+2 bytes): " + SBConvert.HexValuesToHexString(retdata), OutputType.Resonse));
						
						int i = 0;
						string sRet = SBConvert.HexValuesToHexString(retdata);

						//if check is enabled compare results
						if(bCheck9000)
						{
							// Only the trailing status word is tested, so any response data before
							// it is ignored.
							if(sRet.EndsWith("9000"))
							{
								this.addOutput(this, new SmartAPDUEventArgs("Response SW ok: 9000", OutputType.Resonse));
							}
							else
							{
								this.addOutput(this, new SmartAPDUEventArgs("Response failure !!", OutputType.CommandError));
								ret = false;
							}
						}
						//check if provided result is the same as returned
						else if(sSendAPDU.Length > 2)
						{
							//asume that response failed
							ret = false;
							// i counts every item, so the tag and APDU at indices 0 and 1 are
							// skipped and only expected status words are tested.
							foreach (string sResParam in sSendAPDU)
							{
								//skip sent: Tag and APDU
								if(i++ > 1)
								{
									//check if provided result is the same as returned
									string resp = SBConvert.HexValuesToHexString(retdata);
									// Only the last four hex chars (the status word) are compared,
									// and a match at the start of an expected item counts, so
									// "9000FF" accepts 9000.
									if(resp.Length >= 4 && sResParam.StartsWith(resp.Substring(resp.Length - 4), true, null))
									{
										this.addOutput(this, new SmartAPDUEventArgs("Response SW ok: " + sResParam, OutputType.Resonse));
										ret = true;
										break;
									}
								}
							}
							//output error if response failed
							if(ret == false)
							{
								this.addOutput(this, new SmartAPDUEventArgs("Response failure !!", OutputType.CommandError));
							}
						}
						else
						{
							//Output Responsecode without comparing
							string sResponse = SBConvert.HexValuesToHexString(retdata);
							// A response shorter than two bytes would make Substring throw here,
							// as it is not caught.
							this.addOutput(this, new SmartAPDUEventArgs("Response SW ok: " + sResponse.Substring(sResponse.Length-4), OutputType.Resonse));
						}
						
					}
				}
				catch(SmartCardException)
				{
					// A transmit failure is reported and fails the line, so the script stops.
					this.addOutput(this, new SmartAPDUEventArgs("Bearbeitung abgebrochen !", OutputType.CommandError));
					ret = false;
				}
			}
			else
				this.addOutput(this, new SmartAPDUEventArgs("Invalid Command in line ", OutputType.CommandError));

			return ret;
		}
		#endregion
	}
	#endregion
}
