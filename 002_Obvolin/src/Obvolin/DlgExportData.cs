using System;
using System.Globalization;
using System.Windows.Forms;
using System.IO;

namespace Obvolin
{
    public partial class DlgExportData : Form
    {
        private ExportInfo m_ExportInfo;
        private bool[] m_abCheckState;
        ErrorProvider epWarnLow;
        ErrorProvider epWarnHigh;
	
		private Obvolin.ObvolinHelp m_Helper = null;

		public DlgExportData(ExportInfo ExportState, SeriesManager SeriesInfo, bool bClipboard, Obvolin.ObvolinHelp Helper)
		{
            InitializeComponent();

            // If only printing to the clipboard, then hide the stuff about filenames.
            txtFilename.Visible = !bClipboard;
            lblFilename.Visible = !bClipboard;
            bttnBrowse.Visible = !bClipboard;

            this.m_Helper = Helper;

			m_ExportInfo = ExportState;

			// Initialize the filename
			txtFilename.Text = m_ExportInfo.Filename;

			// Initialize the file format
			switch (m_ExportInfo.Format)
			{
			case ExportInfo.EFormat.CSV:
				radCommaSeparated.Checked = true;
				break;
			case ExportInfo.EFormat.Tab:
				radTabSeparated.Checked = true;
				break;
			case ExportInfo.EFormat.XML:
				radXML.Checked = true;
				break;
			}

			// Fill the list box with info from the SeriesManager
			m_abCheckState = new bool[SeriesInfo.Count];
			foreach(Obvolin.Tracing.Series cSeries in SeriesInfo)
				chlistSeries.Items.Add(cSeries, cSeries.Export);

			// The data to export
			radAllData.Checked = (ExportState.DataToExport == ExportInfo.EDataToExport.All);
            radSubsample.Checked = (ExportState.DataToExport == ExportInfo.EDataToExport.Subsample);
            radBezierControlPoints.Checked = (ExportState.DataToExport == ExportInfo.EDataToExport.BezierControlPoints);

			radPoints.Checked = (ExportState.StepType == ExportInfo.EStepType.Points);
			// If StepType is neither value, both buttons stay unchecked, and OnOK then stores
			// Steps.
			radSteps.Checked = (ExportState.StepType == ExportInfo.EStepType.Steps);

			dtxtFrom.Value = ExportState.SubsampleFrom;
			dtxtTo.Value = ExportState.SubsampleTo;
			dtxtStepSize.Value = ExportState.SubsampleStepSize;
			// NumericUpDown.Value throws if the stored count is outside the 2 to 10000 set in the
			// designer.
			numPoints.Value = ExportState.SubsamplePoints;

			UpdateControls();
		}

		private void OnBrowse(object sender, System.EventArgs e)
		{			
			// Set the save dialog to use the same filename as the original file
			sfnBrowse.FileName = txtFilename.Text;

			// Prompt the user for the location of the new file
			if (sfnBrowse.ShowDialog() == DialogResult.OK)
			{
				txtFilename.Text = sfnBrowse.FileName;

				// Select the format corresponding to the suffix
				string strExt = Path.GetExtension(sfnBrowse.FileName);
				// A .csv or .txt extension selects its format. Any other extension leaves the current
				// choice.
				if (strExt != null)
				{
					 strExt = strExt.ToLower();

					 if (strExt == ".csv")
						  radCommaSeparated.Checked = true;
					 else if (strExt == ".txt")
						  radTabSeparated.Checked = true;
				}
			}

			UpdateControls();
		}

		private void OnSelectAllSeries(object sender, System.EventArgs e)
		{
			for(int n=0; n<chlistSeries.Items.Count; ++n)
			{
				chlistSeries.SetItemChecked(n,true);
				// The array is written here as well, so it matches the list even if ItemCheck is
				// not raised for this call.
				m_abCheckState[n] = true;
			}

			UpdateControls();
		}

		private void OnSelectNoSeries(object sender, System.EventArgs e)
		{
			for(int n=0; n<chlistSeries.Items.Count; ++n)
			{
				chlistSeries.SetItemChecked(n,false);
				m_abCheckState[n] = false;
			}

			UpdateControls();
		}

		private void OnOK(object sender, System.EventArgs e)
		{
			// Transfer values from the form fields to m_ExportInfo

			m_ExportInfo.Filename = txtFilename.Text;

			// The file format to export
			if (radCommaSeparated.Checked)
				m_ExportInfo.Format = ExportInfo.EFormat.CSV;
			if (radTabSeparated.Checked)
				m_ExportInfo.Format = ExportInfo.EFormat.Tab;
			if (radXML.Checked)
				m_ExportInfo.Format = ExportInfo.EFormat.XML;

			if (radAllData.Checked)
				m_ExportInfo.DataToExport = ExportInfo.EDataToExport.All;
			else if (radSubsample.Checked)
				m_ExportInfo.DataToExport = ExportInfo.EDataToExport.Subsample;
            else if (radBezierControlPoints.Checked)
                m_ExportInfo.DataToExport = ExportInfo.EDataToExport.BezierControlPoints;
			else
				m_ExportInfo.DataToExport = ExportInfo.EDataToExport.All;

			m_ExportInfo.StepType = radPoints.Checked ? ExportInfo.EStepType.Points : ExportInfo.EStepType.Steps;

			m_ExportInfo.SubsampleFrom = dtxtFrom.Value;
			m_ExportInfo.SubsampleTo = dtxtTo.Value;
			m_ExportInfo.SubsampleStepSize = dtxtStepSize.Value;
			m_ExportInfo.SubsamplePoints = (int)numPoints.Value;

			// Check the series to export
			for(int n=0; n<chlistSeries.Items.Count; ++n)
			{
				Obvolin.Tracing.Series cSeries = (Obvolin.Tracing.Series)chlistSeries.Items[n];
				cSeries.Export = chlistSeries.GetItemChecked(n);
			}

			// Allow the dialog to close if PrintingToFile is false (nobody can set its filename with an edit box) or if the validation suceeds.
			if(!txtFilename.Visible || ValidFilename(txtFilename.Text))			
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		bool ValidFilename(string strFilename)
		{
			// Make sure the filename is valid
			if (strFilename == null || strFilename == String.Empty)
				return false;
			// Only path characters are rejected. Characters that are invalid just in a file name
			// pass this check.
			if (strFilename.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
				return false;
			return true;
		}

		void UpdateControls()
		{
			bool bSubsample = radSubsample.Checked;

			// Initialize OK button
			bool bOk = true;

            bool bXLog = false;

			// Check for a valid filename
			if (txtFilename.Visible && !ValidFilename(txtFilename.Text))
				bOk = false;

			// Check for at least one series selected
			{
				bool bAnySeries = false;

				for(int n=0; n<m_abCheckState.Length; ++n)
				{
					if(m_abCheckState[n])
					{
						bAnySeries = true;
						break;
					}
				}

				if(!bAnySeries)
					bOk = false;
			}

            bool bIsStepValid = false;

			// Check if subsampling is selected
            if (bSubsample)
			{
				// Calculate extents of series
				bool bFirst;
				float dRangeMin = 0.0f;
				float dRangeMax = 0.0f;
				float dMin, dMax;

                bIsStepValid = true;
				//Note: radPoints should be always be enabled and radSteps may become disabled if log scales are in use

				// Calculate the collective range of values for the series to export
				bFirst = true;

				for(int n=0; n<chlistSeries.Items.Count; ++n)
				{
					if(m_abCheckState[n])
					{
						Obvolin.Tracing.Series cSeries = (Obvolin.Tracing.Series)chlistSeries.Items[n];

						bool bRangeValid = cSeries.CalculateRange(out dMin,out dMax);
						if(bRangeValid)
						{
							if(bFirst)
							{
								dRangeMax = dMax;
								dRangeMin = dMin;
								bFirst = false;
							}
							else
							{
								dRangeMin = Math.Min( dRangeMin, dMin );
								dRangeMax = Math.Max( dRangeMax, dMax );
							}
						}

                        // If any of the axes are using a log scale, will not linearly
                        // interpolate between points. Just get the closest sample over.
                        if (cSeries.PrimaryAxis.Scale != AxisProperties.EScale.Linear)
                        {
                            bXLog = true;
                        }
					}
				}

                // Only the first failing bound gets an error, because From is tested before To.
                if (bXLog)
                {
                    if (dtxtFrom.Value.Value <= 0.0f)
                    {
                        errorProvider.SetError(dtxtFrom, "Must be greater than zero when exporting series using a log-scale");
                        bOk = false;
                    }
                    else if (dtxtTo.Value.Value <= 0.0f)
                    {
                        errorProvider.SetError(dtxtTo, "Must be greater than zero when exporting series using a log-scale");
                        bOk = false;
                    }
                    bIsStepValid = false;
                }

				// bFirst still true means no checked series returned a valid range.
				if(bFirst)
				{
					// There are no series to export
					txtSubsampleDetail.Text = "No data to export";
				}
				else
				{
					// Create to range information string
					string strRange = System.String.Format("Data range: {0} to {1}\r\n", dRangeMin, dRangeMax);

					// Update the subsample detail string

					double dValueFrom = dtxtFrom.Value.Value;
				    double dValueTo = dtxtTo.Value.Value;

					int nCount;

					if(radPoints.Checked)
					{
                        // User has selected to step along the x-axis by total points
						nCount = (int)numPoints.Value;

						// numPoints has a minimum of 2, so this branch is reached only if that
						// minimum changes.
						if(nCount <= 1)
						{
							strRange += String.Format("Number of points invalid");
						}
						else
						{
							// For example, 0 to 10 with 101 points gives a step of 10 / 100 = 0.1.
							double dStepSize = (dValueTo-dValueFrom) / (nCount-1);
							strRange += System.String.Format("Step size: {0}", dStepSize);
						}

					}
					else
					{
						// User has selected to step along the x-axis by specified increments

						double dStepSize = dtxtStepSize.Value.Value;
						if (dStepSize == 0.0)
						{
							strRange += System.String.Format("Step size is zero");
						}
						else
						{
							// The count is truncated, so the range end may not be reached. For
							// example, 0 to 10 with step 3 gives (int)3.33 + 1 = 4 points: 0, 3,
							// 6, 9.
							nCount = (int)((dValueTo - dValueFrom) / dStepSize) + 1;
							strRange += System.String.Format("{0} points to export", nCount);
						}
					}

					txtSubsampleDetail.Text = strRange;
                    //Check if the value is outside the range of the target. If it is, we will not extrapolate. Send a warning to user.
                    epWarnLow.SetError(dtxtFrom, dValueFrom < dRangeMin ? "Below minimum data value. Will not extrapolate." : String.Empty);
                    epWarnHigh.SetError(dtxtTo, dValueTo > dRangeMax ? "Above maximum data value. Will not extrapolate." : String.Empty);
                }
			}
			else
			{
				txtSubsampleDetail.Text = System.String.Empty;
                //Destop warnings about going over/under the maximum
                epWarnLow.SetError(dtxtFrom, String.Empty);
                epWarnHigh.SetError(dtxtTo, String.Empty);
			}

			// Enable/disable controls
			radPoints.Enabled = bSubsample;
			// radSteps is enabled only while subsampling with no log-scale series, whereas
			// radPoints follows subsampling alone.
			radSteps.Enabled = bIsStepValid;
			dtxtFrom.Enabled = bSubsample;
			dtxtTo.Enabled = bSubsample;
            dtxtStepSize.Enabled = (bSubsample && radSteps.Checked);
            numPoints.Enabled = (bSubsample && radPoints.Checked);
			lblFrom.Enabled = bSubsample;
			lblTo.Enabled = bSubsample;
			bttnOK.Enabled = bOk;

			// Step mode is unavailable while a log-scale series is selected, so Points is forced
			// on.
			if(bSubsample && !bIsStepValid && radSteps.Checked)
            {
                    radPoints.Checked = true;
                    radSteps.Checked = false;
            }
               
		}

		private void OnItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// The guard keeps an item beyond the array's length from throwing.
			if (e.Index < m_abCheckState.Length)
			{
				// ItemCheck fires before the list changes its checked state, so GetItemChecked
				// would still return the old value here. The new state is kept in m_abCheckState,
				// and UpdateControls reads that array rather than the list.
				m_abCheckState[e.Index] = (e.NewValue == CheckState.Checked);
			}

			UpdateControls();
		}

		/// <summary>
		/// Control.Visible reads false until the form is shown, so the constructor's UpdateControls
		/// skips the filename check. Running it again when the dialog is shown (Mono without a window
		/// manager raises no Activated) and on activation applies that check once it is on screen.
		/// </summary>
		private void OnFormActivated(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void radAllData_Clicked(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void radSubsampleData_Clicked(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// radSteps and radPoints have AutoCheck off because they share groupBox3 with the
		/// data-to-export radios. Auto-checking would uncheck Subsample, so these handlers keep
		/// exactly one of the pair checked by hand.
		/// </summary>
		private void radSteps_Click(object sender, System.EventArgs e)
		{
			radSteps.Checked = true;
			radPoints.Checked = false;

			UpdateControls();
		}

		private void radPoints_Clicked(object sender, System.EventArgs e)
		{ 
			radPoints.Checked = true;
			radSteps.Checked = false;

			UpdateControls();
		}

		private void OnValidateRange(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (sender is MeldeNex.Form.EditControls.DoubleBox)
			{
				MeldeNex.Form.EditControls.DoubleBox cDoubleBox = (MeldeNex.Form.EditControls.DoubleBox)sender;

				string str = cDoubleBox.Text.Trim(" \t".ToCharArray());

				bool bTextValid = MeldeNex.Form.EditControls.TextDouble.CanParse(str, cDoubleBox.Style, CultureInfo.CurrentCulture);

				// e.Cancel is assigned and tested in one step. Cancelling keeps focus in the box
				// until the text parses.
				if (e.Cancel = !bTextValid)
				{
					// If the input value is invalid; display a warning icon in the error provider
					String strErr = String.Format("Invalid value. \nValid values include: {0}",
												   MeldeNex.Form.EditControls.TextDouble.DescribeValid(cDoubleBox.Style, CultureInfo.CurrentCulture));
					errorProvider.SetError(cDoubleBox, strErr);
				}
				else
				{
					// Clear the error (if any)
					errorProvider.SetError(cDoubleBox, "");
					UpdateControls();
				}

			}
		}

		private void OnValidateStepPoint(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (sender is MeldeNex.Form.EditControls.DoubleBox)
			{
				MeldeNex.Form.EditControls.DoubleBox cDoubleBox = (MeldeNex.Form.EditControls.DoubleBox)sender;

				string str = cDoubleBox.Text.Trim(" \t".ToCharArray());

				bool bTextValid = MeldeNex.Form.EditControls.TextDouble.CanParse(str, cDoubleBox.Style, CultureInfo.CurrentCulture);
				// Value is read only after the text parses, because the && stops before an
				// unparsable value is read.
				bool bLargerThanZero = bTextValid && (cDoubleBox.Value.Value > 0.0f);

				if (!bTextValid)
				{
					// If the input value is invalid; display a warning icon in the error provider
					String strErr = String.Format("Invalid value. \nValid values include: {0}",
						MeldeNex.Form.EditControls.TextDouble.DescribeValid(cDoubleBox.Style, CultureInfo.CurrentCulture));
					errorProvider.SetError(cDoubleBox, strErr);
				}
				else if (!bLargerThanZero)
				{
					errorProvider.SetError(cDoubleBox,"Value must be greater than 0");
				}
				else
				{
					// Clear the error (if any)
					errorProvider.SetError(cDoubleBox, "");
					UpdateControls();
				}

				// Cancel is set for both a parse failure and a value not above zero, so focus
				// stays in the step box.
				e.Cancel = !bTextValid || !bLargerThanZero;
			}
		}

		private void OnHelp(object sender, System.EventArgs e)
		{
            if (m_Helper != null)
            {
				// Take us to the main manual topic and let the user decide where to go from here
				m_Helper.ShowKeyword("Export_Dialog.htm");
            }
 		}

        private void numPoints_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

	}
}
