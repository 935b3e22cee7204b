using System;
using System.Windows.Forms;

using Microsoft.Win32;

namespace MeldeNex.Libraries.Feedback
{
	/// <summary>
	/// 
	/// <h1>Immediatley prompt the user for feedback: (ShowFeedback) </h1>
	/// 
	/// <h1> Check on each application start up if we should prompt the user for feedback (DoFeedback) </h1>
	///
	/// </summary>
	public class FeedbackManager
	{
		#region constants 

		/// <summary>
		/// These value names are what is already stored in the registry; changing one loses that
		/// stored state.
		/// </summary>
		const  string mc_strRunCountValue		= "Run Count";			// how many times has the user ran the application 
		const  string mc_strFeedbackKey			= "Feedback";			// the registry key for the user 
		const  string mc_strDontAskValue		= "DontAsk";				// set to 1 if the user ticked the checkbox 
		const  string mc_strFirstRunDateValue	= "First Run";			// the date that this programm first ran 
		const  string mc_strLastPromptDateValue	= "Last Prompt"; // the last time that we prompted the user to send in feedback 

		#endregion
		/// <summary>
		/// Immediatley show the feedback screen to the end user 
		/// (If you set Dont Ask and do this then the user will not be prompted on future start ups)
		/// </summary>
		public static void ShowFeedback( IWin32Window Owner, string strAppDisplayName, string strUrlPostComment, string strUrlSuggestFeature, string strUrlReportBug )
		{
			frmFeedback f = new frmFeedback(true, strAppDisplayName, strUrlPostComment, strUrlSuggestFeature, strUrlReportBug);

			f.ShowDialog(Owner);
			f.Dispose();
		}

		/// <summary>
		/// Run the feedback screen but restrict on when it will be runn 
		/// </summary>
		public static void DoFeedback(	RegistryKey rkRoot,
										IWin32Window Owner, 
										string strAppDisplayName, 
										string strUrlPostComment, 
										string strUrlSuggestFeature, 
										string strUrlReportBug )
		{
			// Permission errors are swallowed so start-up carries on without a prompt.
			try
			{
				RegistryKey rkFeedback = null;
				try
				{
                    // CreateSubKey opens or creates the key and needs write access; a null result
                    // returns without prompting.
                    rkFeedback = rkRoot.CreateSubKey(mc_strFeedbackKey);
					
					if(rkFeedback == null)
						return;

					// get the DontAsk key, from the registry 
					bool	bDontAsk		=	false;
					// Only an int of exactly 1 means don't ask; any other type or value keeps
					// prompting on.
					object oTemp			= rkFeedback.GetValue(mc_strDontAskValue, 0);
					if (oTemp is int)
					{
						if((int)oTemp == 1)
						{
							bDontAsk = true;
						}
					}

					// get the RunCount
					oTemp = rkFeedback.GetValue(mc_strRunCountValue, 0);
					int nRunCount = (oTemp is int) ? (int)oTemp : 0;
					// The count rises and is saved on every call, even when don't ask is set or no
					// prompt is shown.
					nRunCount++;
					// store the run count to the registry 
					rkFeedback.SetValue(mc_strRunCountValue, nRunCount);


					// get the First run date 
					oTemp = rkFeedback.GetValue(mc_strFirstRunDateValue);
					DateTime dtFirstRun;
					// Dates are stored as ddMMyyyy text, e.g. "05032014" is 5 March 2014; any
					// value not 8 characters long is replaced with today.
					if (oTemp != null && oTemp is string && ((string)oTemp).Length == "ddMMYYYY".Length)
					{
						// this is the stored value 
						string	strTemp		= (string)oTemp;
						int		nDay		= int.Parse(strTemp.Substring(0, 2));
						int		nMonth		= int.Parse(strTemp.Substring(2, 2));
						int		nYear		= int.Parse(strTemp.Substring(4, 4));

						// create a datetime as stored 
						dtFirstRun = new DateTime(nYear, nMonth, nDay);
					}
					else
					{
						dtFirstRun = DateTime.Now;
						rkFeedback.SetValue(mc_strFirstRunDateValue, dtFirstRun.ToString("ddMMyyyy"));
					}

					// get the last prompt date 
					oTemp = rkFeedback.GetValue(mc_strLastPromptDateValue);
					DateTime dtLastPrompt;
					if (oTemp != null && oTemp is string && ((string)oTemp).Length == "ddMMYYYY".Length)
					{
						// this is the stored value 
						string	strTemp		= (string)oTemp;
						int		nDay		= int.Parse(strTemp.Substring(0, 2));
						int		nMonth		= int.Parse(strTemp.Substring(2, 2));
						int		nYear		= int.Parse(strTemp.Substring(4, 4));

						// create a datetime as stored 
						dtLastPrompt = new DateTime(nYear, nMonth, nDay);

					}
					else
					{
						// MinValue marks never prompted: the gap since it is huge, so the 7-day
						// rule passes, and the dialog is told this is the first prompt.
						dtLastPrompt = DateTime.MinValue;
					}

					// if we have not set the don't ask flag 
					if(bDontAsk == false)
					{
						// calculate the duration of the first run
						TimeSpan		tsSinceFirstRun = DateTime.Now - dtFirstRun;					

						// calculate how long it has been since the last prompt 
						TimeSpan		tsSinceLastPrompt = DateTime.Now - dtLastPrompt;					

						// Prompt on run 3, on every tenth run, or once 14 days after first run if
						// never prompted; each also needs more than 7 days since the last prompt.
						bool	bBackTickFirstRun	= (nRunCount == 3);						// on the third time we run the software we show it 
						bool	bBackTickEvery10	= ((nRunCount % 10) == 0);				// on the 10th run of the app we pop up again 
						bool	bTimePassed			= tsSinceFirstRun.TotalDays > 14 &&		// the first run was ages ago 
													dtLastPrompt == DateTime.MinValue;		// and this is the first prompt we have had 
						bool	bEnoughPointsSincePrompt =  tsSinceLastPrompt.TotalDays > 7;	// means we dont keep bugging the users. 
						bool	bPointsReached		= (bBackTickFirstRun || bBackTickEvery10 || bTimePassed) // we've got enough 
													  && bEnoughPointsSincePrompt;				// and its been long enough since last prompt 


						if(bPointsReached == true)
						{
							frmFeedback f = new frmFeedback(	//	the very first prompt 
																(dtLastPrompt == DateTime.MinValue), 
																//
																// app name 
																strAppDisplayName, 
																//
																// urls 
																strUrlPostComment, 
																strUrlSuggestFeature, 
																strUrlReportBug);

							// display the dialog ,modal to the current window
							f.ShowDialog(Owner);

							// if the user has checked that box 
							if(f.DontAsk == true)
							{
								// tell that we should not ask ever again 
								rkFeedback.SetValue(mc_strDontAskValue, 1);
							}
							f.Dispose();

							// store the date now 
							dtLastPrompt = DateTime.Now;
							// Only the day is stored, so the next 7-day gap counts from midnight
							// of that day.
							rkFeedback.SetValue(mc_strLastPromptDateValue, dtLastPrompt.ToString("ddMMyyyy"));
						}
					}
	
				}
				// this is only thrown when we dont have permission to write to the registry 
				catch(System.Security.SecurityException)
				{
					
				}
				catch(UnauthorizedAccessException)
				{
					
				}
				finally
				{
					// The key is closed even when a permission error stops the method partway.
					if(rkFeedback != null)
						rkFeedback.Close();	
				}
				
			}
			// we've not got rights to write the reg key
			catch (System.Security.SecurityException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}

		}

	}
}
